/*
 * Tests the slips page and holds helpers that other test classes reuse: signing in as the first
 * account, opening a bottom-menu section, and reading or tapping templated ListView rows. Slips
 * are listed under three tabs (open, due and paid) for the selected student, and moving the
 * carousel reloads the list for the other student. RowTexts gives each row as a list of its texts,
 * so the tests read index 1 as the description and index 2 as the amount.
 */
using System.Collections.Generic;
using System.Linq;
using Headless;
using JaldeRia.Elements;
using JaldeRia.Views;
using JaldeRia.Views.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace JaldeRia.Tests
{
    public class FinanceiroTests : AppTest
    {
        [Fact]
        public void SlipsListByTabCopyTheLineAndFollowTheStudent()
        {
            var financeiro = OpenFromBottomMenu<Financeiro>(SignedInAsMaria(), "gridFinanceiro");

            Until(() => RowTexts(Slips(financeiro)).Any(r => r.Contains("Material didático")), "Ana's open slip");
            // The open tab holds a single slip, and r[1] is its description.
            Assert.Equal(new[] { "Material didático" }, RowTexts(Slips(financeiro)).Select(r => r[1]));
            TapRow(Slips(financeiro), 0);
            // Tapping a row asks whether to copy its digitable line. The alert's message carries
            // the amount, and the clipboard then holds the line.
            Until(() => Host.ClipBoard.Text == "23790.00101 00000.100205 00000.000002 2 00000000032000", "the line copied");
            Assert.Contains(HeadlessPlatform.Alerts, a => a.Title == "Copiar linha digitável?" && a.Message.Contains("320,00"));

            On(() => Click(financeiro.FindByName<Button>("btnPagos")));
            // Skip(1).Take(2) drops the row's first text and keeps the description and the amount.
            Assert.Equal(new[] { "Mensalidade", "850,00" }, RowTexts(Slips(financeiro)).Single().Skip(1).Take(2));

            MoveCarousel(financeiro, 1);
            Until(() => RowTexts(Slips(financeiro)).Any(r => r.Contains("Passeio ao museu")), "Pedro's open slip");
            On(() => Click(financeiro.FindByName<Button>("btnAVencer")));
            Assert.Equal("920,00", RowTexts(Slips(financeiro)).Single()[2]);
            // AlunoSelecionado follows the carousel, so the second student is now the selected
            // one.
            Assert.Equal("1002", Dashboard.AlunoSelecionado.codigo);
        }

        [Fact]
        public void SwitchingToAStudentWithoutSlipsEmptiesEveryTab()
        {
            SignIn(OpenLogin(), "joao", "joao123");
            var dashboard = WaitPage<Dashboard>();
            // Only the finance access flag is awaited here, unlike OpenFromBottomMenu, which also
            // waits for the arrival flag.
            Until(() => Dashboard.AlunoSelecionado != null && Login.UsuarioLocal.menuFinanceiro, "Lucas's accesses");
            On(() => Tap(Descendants(dashboard).OfType<MenuInferior>().First().FindByName<View>("gridFinanceiro")));
            var financeiro = WaitPage<Financeiro>();
            Until(() => RowTexts(Slips(financeiro)).Any(r => r.Contains("Uniforme")), "Lucas's open slip");

            MoveCarousel(financeiro, 1);
            // The second student has no slips, so the notice appears and every tab's list must be
            // empty.
            Until(() => Alert == "Nenhum boleto encontrado", "the no-slip notice");
            foreach (var aba in new[] { "btnEmAberto", "btnAVencer", "btnPagos" })
            {
                On(() => Click(financeiro.FindByName<Button>(aba)));
                Assert.Empty(RowTexts(Slips(financeiro)));
            }
        }

        /// <summary>Signs in from a fresh install and waits for the dashboard and its first student.</summary>
        internal static Dashboard SignedInAsMaria()
        {
            var login = OpenLogin();
            SignIn(login, "maria", "maria123");
            var dashboard = WaitPage<Dashboard>();
            Until(() => Dashboard.AlunoSelecionado != null, "the first student selected");
            return dashboard;
        }

        /// <summary>Taps a section of the bottom menu once the menu's accesses have loaded.</summary>
        internal static T OpenFromBottomMenu<T>(Page page, string section) where T : Page
        {
            // Both the finance and the arrival flags must be set whatever section is tapped, so
            // for an account that lacks either one, this wait does not succeed.
            Until(() => Login.UsuarioLocal.menuFinanceiro && Login.UsuarioLocal.menuTransito, "the student's accesses");
            On(() => Tap(Descendants(page).OfType<MenuInferior>().First().FindByName<View>(section)));
            return WaitPage<T>();
        }

        internal static ListView Slips(Financeiro page) =>
            On(() => page.FindByName<StackLayout>("stkBoletos").Children.OfType<ListView>().SingleOrDefault());

        /// <summary>The texts of each row of the list, as its cells show them.</summary>
        internal static List<List<string>> RowTexts(ListView list) => list == null ? new List<List<string>>() : On(() =>
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, items.Count).Select(i => Texts(items[i])).ToList();
        });

        internal static void TapRow(ListView list, int index) =>
            On(() => list.NotifyRowTapped(index, ((ITemplatedItemsView<Cell>)list).TemplatedItems[index]));

        /// <summary>Swipes the page's student carousel to the given card.</summary>
        internal static void MoveCarousel(Page page, int position) => On(() =>
        {
            var carousel = Descendants(page).OfType<CarouselView>().Single();
            carousel.Position = position;
            // ItemsSource must be an IList of AlunoModel, or the cast throws.
            carousel.CurrentItem = ((IList<Models.AlunoModel>)carousel.ItemsSource)[position];
        });
    }
}
