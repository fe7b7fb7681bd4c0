/*
 * Intro page that exits the introduction on a click, routing to the dashboard master page for a
 * stored user or to login otherwise.
 */
using JaldeRia.Views.Menu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Introducao
{
    public partial class IntroTres : ContentPage
    {
        public IntroTres()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the application's root page instead of pushing, so the intro leaves the
        /// navigation history.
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
