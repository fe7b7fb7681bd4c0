/*
 * Shows the exit confirmation popup, styled from the current application resources and the school
 * style, and performs the logoff. Confirming closes the popup and then calls Logoff. Logoff drops
 * the local database, resets the login defaults, and clears the shared session state and the
 * cached dashboard and channel data before replacing the main page with a new Login page.
 * Cancelling only closes the popup.
 */
using JaldeRia.Data;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogSair : PopupPage
    {
        public DialogSair()
        {
            InitializeComponent();
            // Needs Login.UsuarioLocal and the resource keys used below to exist when the popup is
            // built.
            imgSair.Source = "sair" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";
            stkDialog.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            lblTituloEncerrar.Style = (Style)Application.Current.Resources["labelStyle"];
            lblMensagemEncerrar.Style = (Style)Application.Current.Resources["labelStyle"];
            // The buttons copy the title label's text color after labelStyle is applied, so they
            // follow that style's color.
            btnCancelarClose.TextColor = lblTituloEncerrar.TextColor;
            btnCancelarClose.BorderColor = lblTituloEncerrar.TextColor;
            btnConfirmaClose.TextColor = lblTituloEncerrar.TextColor;
            btnConfirmaClose.BorderColor = lblTituloEncerrar.TextColor;

            // Android gets a 30x30 image stack and iOS 20x20; other platforms keep the XAML size.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkImagem.HeightRequest = 30;
                    stkImagem.WidthRequest = 30;
                    break;
                case Device.iOS:
                    stkImagem.HeightRequest = 20;
                    stkImagem.WidthRequest = 20;
                    break;
            }

            // The pop is not awaited, so Logoff runs while the popup is still closing.
            btnConfirmaClose.Clicked += (sender, e) =>
            {
                PopupNavigation.Instance.PopAsync(true);
                Logoff();
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            };

            btnCancelarClose.Clicked += (sender, e) =>
            {
                PopupNavigation.Instance.PopAsync(true);
            };
        }

        public static void Logoff()
        {
            new Database().DropDatabase();

            App.Locator.Login.Colegio = "IXTAVIK";
            App.Locator.Login.ColegioLogotipo = "ixtavik";
            // All shared session state is cleared before the main page is replaced, so the new
            // Login page starts from the reset values rather than the previous user's.
            Login.UsuarioLocal = null;
            Application.Current.Resources = null;
            Dashboard.AlunoSelecionado = null;
            App.Locator.Dashboard.CarouselViews = null;
            App.Locator.Dashboard.ListaComunicados = null;
            App.Locator.CanalComunicacao.Canais = null;
            Application.Current.MainPage = new Login();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }
    }
}
