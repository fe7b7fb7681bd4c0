/*
 * Shows a barcode whose value is built from the school and code strings passed to the constructor,
 * on a page with a header and a back button. The constructor hides the navigation bar, pads the
 * header, sets the barcode size and value, then calls CarregarCSS. CarregarCSS reads named styles
 * and colours from the application resources and the logged-in user's school style value, and
 * sizes the header controls per platform. The back button pops this page from the modal stack.
 */
using System;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;

namespace JaldeRia.Views
{
    public partial class CarteiraVirtual : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the CarteiraVirtual class.
        /// </summary>
        public CarteiraVirtual(string escola, string codigo)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The header's top padding is 10 on iOS and 0 on every other platform.
            int topPadding;
            if (Device.RuntimePlatform == Device.iOS)
                topPadding = 10;
            else
                topPadding = 0;

            stkCabecalho.Padding = new Thickness(0, topPadding, 0, 0);
            // The barcode image is 350 by 350 with a margin of 10.
            barcode.BarcodeOptions.Width = 350;
            barcode.BarcodeOptions.Height = 350;
            barcode.BarcodeOptions.Margin = 10;
            // The school and code are appended as query values exactly as passed, so each pair
            // gives a different encoded value.
            barcode.BarcodeValue = "http://api.carteira.example/WebAPI/Aluno/QRCode?escola=" + escola + "&codigo=" + codigo;
            CarregarCSS();
        }

        /// <summary>
        /// Função para voltar para a página anterior.
        /// </summary>
        private void Voltar_Clicked(object sender, System.EventArgs e)
        {
            this.Navigation.PopModalAsync(false);
        }

        /// <summary>
        /// Carrega o CSS da tela.
        /// </summary>
        public void CarregarCSS()
        {
            // This loading indicator is closed by the HideLoading call at the end of this method.
            UserDialogs.Instance.ShowLoading("");

            //Carrega CSS da página
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            // The image name joins "voltar", the school style value and ".png", so a style value
            // of 2 gives voltar2.png.
            btnCabecalho.Image = new FileImageSource { File = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png" };
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            // Android uses 30 for each control except the filter stack at 60, iOS uses 20 for all,
            // and other platforms keep their XAML sizes.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkMenu.HeightRequest = 30; stkMenu.WidthRequest = 30;
                    stkFiltro.HeightRequest = 60; stkFiltro.WidthRequest = 60;
                    btnCabecalho.HeightRequest = 30; btnCabecalho.WidthRequest = 30;
                    btnFiltro.HeightRequest = 30; btnFiltro.WidthRequest = 30;
                    break;
                case Device.iOS:
                    stkMenu.HeightRequest = 20; stkMenu.WidthRequest = 20;
                    stkFiltro.HeightRequest = 20; stkFiltro.WidthRequest = 20;
                    btnCabecalho.HeightRequest = 20; btnCabecalho.WidthRequest = 20;
                    btnFiltro.HeightRequest = 20; btnFiltro.WidthRequest = 20;
                    break;
            }

            UserDialogs.Instance.HideLoading();
        }
    }
}
