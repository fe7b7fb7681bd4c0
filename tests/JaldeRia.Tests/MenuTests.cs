/*
 * Tests the side menu of accesses and the virtual student card. OpenMenu opens the master-detail
 * menu from the dashboard header and waits for its rows, Choose taps a row by its access code, and
 * Rows reads the texts of each cell. Other test classes reuse OpenMenu and Choose. The six choices
 * in the loop are left by popping a modal page, while the finance choice leaves the modal stack
 * empty. The card test decodes, with ZXing, the QR code in the card's generated image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeRia.Views;
using JaldeRia.Views.Menu;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace JaldeRia.Tests
{
    public class MenuTests : AppTest
    {
        [Fact]
        public void MenuButtonListsThePermittedAccessesAndEachChoiceOpensItsPage()
        {
            var dashboard = SignedIn();
            var menu = OpenMenu(dashboard);
            // Ana's accesses in the menu's fixed order; FLT and OCO have no label in the cell.
            Assert.Equal(new[] { "Aulas", "--", "--", "Notas", "Boletins", "Comunicados", "Financeiro", "Estou chegando", "Carteirinha Virtual" },
                Rows(menu.ListViewAcessos).Select(r => r.Single()));

            var pages = new Dictionary<string, Type>
            {
                ["COM"] = typeof(Comunicados), ["AUL"] = typeof(Aulas), ["BOL"] = typeof(Boletim),
                ["NOP"] = typeof(Notas), ["ESC"] = typeof(EstouChegando), ["CAV"] = typeof(CarteiraVirtual),
            };
            foreach (var choice in pages)
            {
                // After each choice the menu must be closed, and popping the modal page without
                // animation must bring back the dashboard.
                Choose(OpenMenu(dashboard), choice.Key);
                Until(() => choice.Value.IsInstanceOfType(Current), choice.Value.Name + " on screen");
                Assert.False(On(() => ((MasterPage)Application.Current.MainPage).IsPresented));
                On(() => Application.Current.MainPage.Navigation.PopModalAsync(false));
                WaitPage<Dashboard>();
            }

            Choose(OpenMenu(dashboard), "FIN");
            WaitPage<Financeiro>();
            // Finance is not shown modally: the main page stays the MasterPage and the modal stack
            // is empty.
            Assert.IsType<MasterPage>(On(() => Application.Current.MainPage));
            Assert.Empty(On(() => Application.Current.MainPage.Navigation.ModalStack));
        }

        [Fact]
        public void AnotherStudentOnTheDashboardGetsTheirMenuAndTheirCardsQrCode()
        {
            var dashboard = SignedIn();
            OpenMenu(dashboard);
            // The menu is closed (as by a tap beside it) with the first student's rows loaded.
            On(() => ((MasterPage)Application.Current.MainPage).IsPresented = false);
            On(() =>
            {
                var carousel = Descendants(dashboard).OfType<JaldeRia.CarouselView>().Single();
                // Only CurrentItem is set here, and that is enough to change the selected student.
                carousel.CurrentItem = ((IEnumerable<object>)carousel.ItemsSource).ElementAt(1);
            });
            Until(() => Dashboard.AlunoSelecionado.nome == "Pedro Souza", "Pedro selected");

            var menu = OpenMenu(dashboard);
            // The menu reloads for the newly selected student, who has six accesses.
            Until(() => Rows(menu.ListViewAcessos).Count == 6, "Pedro's accesses");
            Assert.Equal(new[] { "--", "--", "Notas", "Boletins", "Comunicados", "Carteirinha Virtual" },
                Rows(menu.ListViewAcessos).Select(r => r.Single()));

            Choose(menu, "CAV");
            var card = WaitPage<CarteiraVirtual>();

            var qr = Decode(On(() => card.FindByName<ZXingBarcodeImageView>("barcode").Source));
            // The decoded text must end with the QR endpoint for that student's code.
            Assert.EndsWith("/WebAPI/Aluno/QRCode?escola=IXTAVIK&codigo=1002", qr);

            On(() => Click(card.FindByName<Button>("btnCabecalho")));
            WaitPage<Dashboard>();
        }

        /// <summary>Presses the header's menu button and waits for the student's accesses.</summary>
        internal static MenuPage OpenMenu(Dashboard dashboard)
        {
            On(() => Click(dashboard.FindByName<Button>("btnCabecalho")));
            var master = On(() => (MasterPage)Application.Current.MainPage);
            Until(() => master.IsPresented, "the menu shown");
            var menu = (MenuPage)master.Master;
            // Both a parent and a source are required, so the rows are in the page and filled in.
            Until(() => On(() => menu.ListViewAcessos.Parent != null && menu.ListViewAcessos.ItemsSource != null), "the menu's rows");
            return menu;
        }

        internal static void Choose(MenuPage menu, string code) => On(() =>
        {
            var items = ((IEnumerable<MenuPageItem>)menu.ListViewAcessos.ItemsSource).ToList();
            // FindIndex gives -1 when no item has the code, so the code must be one of the items
            // loaded.
            menu.ListViewAcessos.NotifyRowTapped(items.FindIndex(i => i.Id == code), null);
        });

        protected static List<List<string>> Rows(ListView list) => On(() =>
            ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Cell>().Select(c => Texts(c)).ToList());

        // Reads the 32-bit top-down BMP the image holds and decodes the QR code in it.
        static string Decode(ImageSource source)
        {
            var stream = new MemoryStream();
            ((StreamImageSource)source).Stream(default).Result.CopyTo(stream);
            var bmp = stream.ToArray();
            // In the BMP header, the width is at byte 18 and the height at byte 22. A top-down
            // image stores a negative height, so the value is negated to get the row count.
            int width = BitConverter.ToInt32(bmp, 18), height = -BitConverter.ToInt32(bmp, 22);
            // Pixel data starts at byte 54, after the 14-byte file header and the 40-byte info
            // header, with four bytes per pixel in BGRA order.
            var pixels = bmp.Skip(54).ToArray();
            var result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.BGRA32));
            // The result is null when no code is found.
            return result?.Text;
        }
    }
}
