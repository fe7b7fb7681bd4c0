/*
 * Shows a modal page with a header and a WebView that loads the given URI under the given title.
 * The constructor sets the header's top padding by platform, sets the source and title, and hooks
 * link handling on every platform except iOS. It then calls CarregarCSS to apply the app's styles,
 * the school-specific back icon and the background color.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views
{
    public partial class ComunicadosDetalhes : ContentPage
    {
        public ComunicadosDetalhes(string _uri, string _title)
        {

            InitializeComponent();
            int valorAjusteMargemTopo = 0;
            bool Android = false;
            // iOS gets a 10-unit top padding on the header; any other platform gets none and is
            // treated as Android.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    valorAjusteMargemTopo = 10;
                    break;
                default:
                    Android = true;
                    valorAjusteMargemTopo = 0;
                    break;
            }            
            stkCabecalho.Padding = new Thickness(0, valorAjusteMargemTopo, 0, 0);
            comWebView.Source = _uri;
            lblCabecalho.Text = _title;
            if (Android)
            {
                comWebView.Navigating += WebView_Navigating;
            }
            CarregarCSS();
        }

        private void Voltar_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }

        public void CarregarCSS()
        {
            stkCabecalho.Style = (Style)Xamarin.Forms.Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelTituloStyle"];
            // The icon name is built from the user's style value, so a value of 2 gives
            // "voltar2.png".
            btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";

            // Processa o icone do header
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    btnCabecalho.HeightRequest = 30;
                    btnCabecalho.WidthRequest = 30;

                    stkVoltar.HeightRequest = 30;
                    stkVoltar.WidthRequest = 30;
                    break;
                case Device.iOS:
                    btnCabecalho.HeightRequest = 20;
                    btnCabecalho.WidthRequest = 20;

                    stkVoltar.HeightRequest = 20;
                    stkVoltar.WidthRequest = 20;
                    break;
            }
            stkPrincipal.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString());
        }

        public void WebView_Navigating(object sender, WebNavigatingEventArgs args)
        {
            if (args.Url.StartsWith("file://"))
            {
                return;
            }

            Device.OpenUri(new Uri(args.Url));
            args.Cancel = true;
            return;
        }
    }
}
