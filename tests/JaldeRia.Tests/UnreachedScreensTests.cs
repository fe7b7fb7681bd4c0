/*
 * Opens pages that have no navigation path in the app by pushing them modally over a signed-in
 * dashboard, then drives them and checks what they show. Opened pushes a page and waits for it,
 * Titles and TapRow read and tap the templated rows of a ListView, and WebViewUrl reads the detail
 * page's web address. Some checks go beyond the UI: the day-activities test downloads the page the
 * WebView points to, and the QR test decodes the generated barcode image with ZXing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Introducao;
using JaldeRia.Views.Menu;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace JaldeRia.Tests
{
    /// <summary>
    /// Pages nothing in the app opens, constructed as a caller would after signing in (Ana Souza
    /// selected) and driven as a user would.
    /// </summary>
    public class UnreachedScreensTests : AppTest
    {
        /// <summary>Pushes the page over the Dashboard, as its other modal pages are opened.</summary>
        static T Opened<T>(Dashboard dashboard, Func<T> create) where T : Page
        {
            // Pushed without animation; WaitPage then returns it as a page of type T.
            On(() => dashboard.Navigation.PushModalAsync(create(), false));
            return WaitPage<T>();
        }

        /// <summary>The title each row of the list shows (the access flag before it is hidden).</summary>
        static List<string> Titles(ListView list) => On(() =>
            ((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell => Texts(((ViewCell)cell).View).Last()).ToList());

        static void TapRow(ListView list, int row) => On(() => list.NotifyRowTapped(row, null));

        static string WebViewUrl(ComunicadosDetalhes page) =>
            On(() => ((UrlWebViewSource)page.FindByName<WebView>("comWebView").Source).Url);

        [Fact]
        public void DestaquesListsTheStudentsHighlightsSwitchesStudentAndOpensOne()
        {
            var dashboard = SignedIn();
            var page = Opened(dashboard, () => new Destaques());
            var list = (ListView)null;
            // The list is added to stkDestaques once loaded, so it is polled for and captured in
            // the same expression.
            Until(() => (list = On(() => page.FindByName<StackLayout>("stkDestaques").Children.OfType<ListView>().FirstOrDefault())) != null, "the highlights list");
            Assert.Equal(new[] { "Matrículas abertas para o próximo ano" }, Titles(list));

            var carousel = On(() => page.FindByName<StackLayout>("stkCarousel").Children.OfType<CarouselViewControl>().Single());
            // This carousel plugin switches student through Position alone.
            On(() => carousel.Position = 1);
            // Both must hold: the list is still attached and its source has two items, the second
            // student's highlights.
            Until(() => On(() => list.Parent != null && list.ItemsSource is List<DestaquesModel> d && d.Count == 2), "Pedro's highlights");
            Assert.Equal("Pedro Souza", Dashboard.AlunoSelecionado.nome);
            Assert.Equal(new[] { "Matrículas abertas para o próximo ano", "Olimpíada de Matemática" }, Titles(list));

            TapRow(list, 1);
            var detalhes = WaitPage<ComunicadosDetalhes>();
            // The URL ends with the tapped highlight's key.
            Assert.EndsWith("/paginas/destaque/D2", WebViewUrl(detalhes));
            Assert.Contains("Destaques", Texts(detalhes));
        }

        [Fact]
        public async Task CareAtividadesDayOpensThatDaysActivities()
        {
            var dashboard = SignedIn();
            var page = Opened(dashboard, () => new CareAtividades());
            Assert.Contains("Ana Souza", Texts(page));

            var calendar = On(() => page.FindByName<XamForms.Controls.Calendar>("calendarDatas"));
            // Index Day - 1 picks today's button, for example index 8 on the 9th.
            On(() => Click(calendar.DayButtons[DateTime.Today.Day - 1]));
            var detalhes = WaitPage<ComunicadosDetalhes>();
            string url = WebViewUrl(detalhes);
            // The date appears in the URL as year-month-day without leading zeros.
            Assert.Contains("&data=" + DateTime.Today.ToString("yyyy-M-d"), url);

            string html;
            // Fetching the URL shows the page is filtered to that day: today's activity and its
            // note appear, another activity does not.
            using (var client = new HttpClient())
                html = await client.GetStringAsync(url);
            Assert.Contains("Pintura com guache", html);
            Assert.Contains("Ana caprichou nas cores.", html);
            Assert.DoesNotContain("Horta da escola", html);
        }

        [Fact]
        public async Task QrCodeAcessoShowsTheSelectedStudentsCode()
        {
            var dashboard = SignedIn();
            // The page gets the school and the selected student's code, which the QR code must
            // encode.
            var page = Opened(dashboard, () => new QrCodeAcesso(Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.codigo));
            var source = On(() => (StreamImageSource)page.FindByName<ZXingBarcodeImageView>("barcode").Source);

            // The image is a 32-bit top-down BMP: width at 18, height (negative) at 22, pixels at 54.
            var bmp = new MemoryStream();
            (await source.Stream(CancellationToken.None)).CopyTo(bmp);
            byte[] bytes = bmp.ToArray();
            // A top-down bitmap stores its height as a negative number, so the sign is flipped.
            int width = BitConverter.ToInt32(bytes, 18), height = -BitConverter.ToInt32(bytes, 22);
            // The pixels after the 54-byte header are read as BGRA and binarised for ZXing's QR
            // reader.
            var luminance = new RGBLuminanceSource(bytes.Skip(54).ToArray(), width, height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var read = new ZXing.QrCode.QRCodeReader().decode(new BinaryBitmap(new ZXing.Common.HybridBinarizer(luminance)));
            // The decoded text matches the code of the student selected at sign-in.
            Assert.Equal("1001", read.Text);
        }

        [Fact]
        public void RecuperarSenhaIsStyledByTheThemeAndItsLoginButtonOpensLogin()
        {
            var dashboard = SignedIn();
            var page = Opened(dashboard, () => new RecuperarSenha(Login.UsuarioLocal.escola));
            On(() =>
            {
                var resources = Application.Current.Resources;
                // Same-instance checks show the page uses the app's shared style resources.
                Assert.Same(resources["btnConfirmarLoginStyle"], page.FindByName<Button>("btnConfirmar").Style);
                Assert.Same(resources["entryStyle"], page.FindByName<Entry>("txtUsuario").Style);
                Assert.Equal(45, page.FindByName<Button>("btnLogin").HeightRequest);
                // backgroundAppStyle holds a colour string, which is converted before comparing.
                Assert.Equal(Color.FromHex(resources["backgroundAppStyle"].ToString()), page.FindByName<StackLayout>("stkPrincipal").BackgroundColor);
                Assert.Equal(new Uri(Login.UsuarioLocal.logotipoEscola), ((UriImageSource)page.FindByName<Image>("imgLogoEscola").Source).Uri);
                // The click runs in the same On call, after all the style checks.
                Click(page.FindByName<Button>("btnLogin"));
            });
            WaitPage<Login>();
        }

        [Fact]
        public void IntroDashboardEndsOnTheDashboardAtTheFifthSlide()
        {
            SignedIn();
            // Replacing MainPage starts a fresh intro carousel, whose first page is IntroUm.
            var intro = On(() => (IntroDashboard)(Application.Current.MainPage = new IntroDashboard()));
            WaitPage<IntroUm>();
            Assert.Equal(5, On(() => intro.Children.Count));

            // Slide four is shown first and then slide five, in the order a swipe would reach
            // them.
            On(() => intro.CurrentPage = intro.Children[3]);
            WaitPage<IntroQuatro>();
            On(() => intro.CurrentPage = intro.Children[4]);
            // Reaching the fifth slide replaces the intro with a MasterPage that shows the
            // dashboard.
            WaitPage<Dashboard>();
            Assert.IsType<MasterPage>(On(() => Application.Current.MainPage));
        }
    }
}
