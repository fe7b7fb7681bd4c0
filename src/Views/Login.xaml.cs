using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using Xamarin.Forms;

namespace JaldeRia.Views
{
    /// <summary>
    /// Sign-in page, bound to App.Locator.Login. UsuarioLocal holds the signed-in user (null when
    /// nobody is signed in) and notificacoes the last notification fetch of the bottom menu.
    /// </summary>
    public partial class Login : ContentPage
    {
        public static LoginModel UsuarioLocal;
        public static List<JaldeRia.Models.Chat.NotificacoesModel> notificacoes;

        public Login()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = App.Locator.Login;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DependencyService.Get<IConnection>().ValidarInternet();
            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                return;
            }

            // No theme loaded yet: fetch the school (stored locally, sets Estilo) and its theme,
            // then style the page once the resources are there.
            if (Application.Current.Resources == null || Application.Current.Resources.Count == 0)
            {
                App.Locator.Login.BuscarColegio();
            }
            CarregarCSS();
        }

        /// <summary>
        /// Checks once per second until the theme resources exist, then applies them.
        /// </summary>
        public async void CarregarCSS()
        {
            if (Application.Current.Resources == null || Application.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);
                CarregarCSS();
            }
            else
            {
                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
                txtUsuario.Style = (Style)Application.Current.Resources["entryStyle"];
                txtSenha.Style = (Style)Application.Current.Resources["entryStyle"];
                btnEntrar.Style = (Style)Application.Current.Resources["btnConfirmarLoginStyle"];
            }
        }
    }
}
