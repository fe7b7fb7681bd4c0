/*
 * Intro page whose click handler ends the introduction, sending a known local user to the
 * dashboard and anyone else to the login page.
 */
using JaldeRia.Views.Menu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Introducao
{
    public partial class IntroUm : ContentPage
    {
        public IntroUm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Login.UsuarioLocal decides the target page. Setting MainPage swaps out the whole root,
        /// leaving no way back to the intro.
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
