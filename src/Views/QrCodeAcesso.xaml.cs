/*
 * Full-screen page that renders the code passed to its constructor as a barcode image. The
 * constructor hides the navigation bar, sizes the barcode and then calls CarregarCSS. CarregarCSS
 * styles the header from application resources and the logged-in user's school style. The back
 * button closes the page by popping the modal stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Acr.UserDialogs;

namespace JaldeRia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QrCodeAcesso : ContentPage
	{
		public QrCodeAcesso(string escola, string codigo)
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			// https://github.com/xamarin/Xamarin.Forms/issues/6552
			// https://forums.xamarin.com/discussion/131090/xamarin-forms-ios-13-safe-area
			switch (Device.RuntimePlatform)
            {
                // Only iOS gets 10 units of top padding on the header; every other platform resets
                // it to zero.
                case Device.iOS:
					stkCabecalho.Padding = new Thickness(0, 10, 0, 0);
					break;
                default:
					stkCabecalho.Padding = new Thickness(0);
					break;
            }

			// The image is 450 by 450 with a margin of 10, set before the value so the value
			// renders at this size.
			barcode.BarcodeOptions.Width = 450;
			barcode.BarcodeOptions.Height = 450;
			barcode.BarcodeOptions.Margin = 10;
			barcode.BarcodeValue = codigo;

			CarregarCSS();
		}

		private void Voltar_Clicked(object sender, EventArgs e)
		{
			// This pops the modal stack without animation, so the page must have been pushed
			// modally.
			Navigation.PopModalAsync(false);
		}

		public void CarregarCSS()
		{
			UserDialogs.Instance.ShowLoading();

			// The resource indexer throws if a key is missing, so the app's resources must define
			// menuStackStyle, labelTituloStyle and backgroundAppStyle.
			stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];

			lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
			// The file name uses the school's style suffix, so a suffix of "2" gives
			// "voltar2.png". Login.UsuarioLocal must be set before this page is built.
			btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola + ".png";

			stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

			// Android gets 30-unit controls with a 60-unit filter stack, iOS gets 20 units for all
			// of them, and other platforms keep their XAML sizes.
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					stkMenu.HeightRequest = 30;
					stkMenu.WidthRequest = 30;

					stkFiltro.HeightRequest = 60;
					stkFiltro.WidthRequest = 60;

					btnCabecalho.HeightRequest = 30;
					btnCabecalho.WidthRequest = 30;

					btnFiltro.HeightRequest = 30;
					btnFiltro.WidthRequest = 30;
					break;

				case Device.iOS:
					stkMenu.HeightRequest = 20;
					stkMenu.WidthRequest = 20;

					stkFiltro.HeightRequest = 20;
					stkFiltro.WidthRequest = 20;

					btnCabecalho.HeightRequest = 20;
					btnCabecalho.WidthRequest = 20;

					btnFiltro.HeightRequest = 20;
					btnFiltro.WidthRequest = 20;
					break;
			}

			UserDialogs.Instance.HideLoading();
		}
	}
}
