/*
 * Intro page whose button opens the dashboard when Login.UsuarioLocal is set, and the login page
 * when it is null.
 */
using JaldeRia.Views.Menu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Introducao
{
    public partial class IntroQuatro : ContentPage
    {
        public IntroQuatro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The choice rests only on whether a local user object exists. Replacing MainPage discards
        /// this page.
        /// </summary>
        private void Introducao_Clicked(object sender, System.EventArgs e)
        {
            if (Login.UsuarioLocal != null)
            {
                Application.Current.MainPage = new MasterPage("Dashboard");
                return;
            }
            else
            {
                Application.Current.MainPage = new Login();
            }
        }
    }
}
