/*
 * Intro page whose button leaves the introduction: it opens the dashboard master page when a local
 * user is stored, otherwise the login screen.
 */
using JaldeRia.Views.Menu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Introducao
{
    public partial class IntroDois : ContentPage
    {
        public IntroDois()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning Application.Current.MainPage replaces the whole intro page, so back navigation
        /// cannot return here.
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
