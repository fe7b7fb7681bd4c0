/*
 * Sets up a screen with the school logo from the logged-in user's logo address and styles from the
 * application resources, and opens the Login page when its login button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views
{
    public partial class RecuperarSenha : ContentPage
    {

        /// <summary>
        /// Initializes a new instance of the RecuperarSenha class.
        /// </summary>
        public RecuperarSenha(string _colegio)
        {
            InitializeComponent();

            // The logo string must be an absolute URI, or the Uri constructor throws.
            imgLogoEscola.Source = UriImageSource.FromUri(new Uri(Login.UsuarioLocal.logotipoEscola));
            // Styles are applied only when the resource dictionary exists, and otherwise the XAML
            // defaults stay.
            if (Application.Current.Resources != null)
            {
                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
                btnConfirmar.Style = (Style)Application.Current.Resources["btnConfirmarLoginStyle"];
                btnLogin.Style = (Style)Application.Current.Resources["btnSenhaLoginStyle"];
                txtUsuario.Style = (Style)Application.Current.Resources["entryStyle"];
            }
        }

        /// <summary>
        /// Leva o usuario para a tela de Login
        /// </summary>
        private void Login_Clicked(object sender, EventArgs e)
        {
            // A new Login page is pushed modally on top of this one.
            this.Navigation.PushModalAsync(new Login(), false);
        }
    }
}
