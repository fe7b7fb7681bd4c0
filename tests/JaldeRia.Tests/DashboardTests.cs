/*
 * Exercises the dashboard after sign-in: the student carousel, the timeline of cards built from
 * the selected student's records, the calendar that filters that timeline, cards that open pages
 * or copy a slip line, the bottom menu, and push registration. Each test starts from SignedIn and
 * reads the screen through the helpers at the end, which reach into named layouts. The calendar
 * helpers index DayButtons by day of month. Conditions go to Until because the screen fills in
 * only after the calls that start its loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Com.OneSignal;
using Headless;
using JaldeRia.API;
using JaldeRia.Elements;
using JaldeRia.Views;
using JaldeRia.Views.Chat;
using JaldeRia.Views.Menu;
using Xamarin.Forms;
using XamForms.Controls;
using Xunit;

namespace JaldeRia.Tests
{
    public class DashboardTests : AppTest
    {
        /// <summary>
        /// Expected dates are built from this value and formatted dd/MM/yyyy, the same way the
        /// screen formats them.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;

        [Fact]
        public void SignInShowsTheStudentsAndTheLatestTimelineOfTheFirst()
        {
            var dashboard = SignedIn();

            Assert.Equal(Color.FromHex("#F5F7FA"), On(() => dashboard.FindByName<StackLayout>("stkPrincipal").BackgroundColor));
            Assert.Equal(new[] { "Ana Souza", "Pedro Souza" }, On(() => Carousel(dashboard).ItemsSource.Cast<Models.AlunoModel>().Select(a => a.nome).ToArray()));
            // The timeline mixes several kinds of card: slip due dates, absence counts per
            // subject, deadlines, notices, occurrences, a day's lesson topics and the count of
            // overdue slips, and it must hold none of the second student's items.
            var texts = TimelineTexts(dashboard);
            Assert.Contains("Boleto a vencer em " + Today.AddDays(5).ToString("dd/MM/yyyy"), texts);
            Assert.Contains("Ciências (2)", texts);
            Assert.Contains("Prazo: " + Today.AddDays(3).ToString("dd/MM/yyyy"), texts);
            Assert.Contains("Reunião de pais e mestres", texts);
            Assert.Contains("Esqueceu o material de Artes", texts);
            Assert.Contains("Matemática: Frações equivalentes; Português: Substantivos próprios e comuns", texts);
            Assert.DoesNotContain("Passeio ao museu", texts);
            Assert.Contains("Boleto(s) vencido(s): 1", texts);
        }

        [Fact]
        public void MovingTheCarouselShowsTheOtherStudentsTimeline()
        {
            var dashboard = SignedIn();

            // Sets both Position and CurrentItem to select the second student.
            Swipe(Carousel(dashboard), 1);

            Until(() => TimelineTexts(dashboard).Contains("Passeio ao museu"), "Pedro's timeline");
            Assert.Equal("Pedro Souza", Dashboard.AlunoSelecionado.nome);
            Assert.DoesNotContain("Reunião de pais e mestres", TimelineTexts(dashboard));

            // The calendar marks Pedro's days only: Ana's notice of four days ago is gone.
            var calendar = On(() => dashboard.FindByName<Calendar>("calendarDatas"));
            var anas = Today.AddDays(-4);
            OpenCalendar(dashboard);
            On(() => Assert.True(Stripes(calendar, Today) > 0));
            // If four days back falls in the previous month, the calendar is first moved back one
            // month, so the day's button belongs to that month.
            if (anas.Month != Today.Month)
                On(() => Click(Descendants(calendar).OfType<Button>().First(b => b.Text == "<")));
            On(() => Assert.Equal(0, Stripes(calendar, anas)));
        }

        [Fact]
        public void CalendarMarksTheDaysAndShowsTheTappedDay()
        {
            var dashboard = SignedIn();
            var calendar = On(() => dashboard.FindByName<Calendar>("calendarDatas"));
            var shown = On(() => dashboard.FindByName<StackLayout>("stkCalendarioDatas"));
            // Ana's entries lie within six days of today, so this day of the month has none.
            var empty = new DateTime(Today.Year, Today.Month, Today.Day > 7 ? 1 : 28);

            OpenCalendar(dashboard);
            On(() => Assert.True(Stripes(calendar, Today) > 0));
            // For example, on the 20th the 1st is checked, and on the 5th the 28th is checked.
            On(() => Assert.Equal(0, Stripes(calendar, empty)));
            // Notices shown earlier are counted first, so the wait below succeeds only on a new
            // one.
            int notices = HeadlessPlatform.Alerts.Count(a => a.Message == "Nenhum registro encontrado.");
            On(() => Click(calendar.DayButtons[empty.Day - 1]));
            // An empty day must raise the notice, close the calendar and leave the timeline empty.
            Until(() => HeadlessPlatform.Alerts.Count(a => a.Message == "Nenhum registro encontrado.") > notices && !shown.IsVisible, "the empty day's notice");
            Assert.Empty(TimelineTexts(dashboard));

            OpenCalendar(dashboard);
            // Tapping today filters the timeline to today's items, so the occurrence from another
            // day drops out.
            On(() => Click(calendar.DayButtons[Today.Day - 1]));
            Until(() => TimelineTexts(dashboard).Contains("Reunião de pais e mestres") && !shown.IsVisible, "today's timeline");
            Assert.DoesNotContain("Esqueceu o material de Artes", TimelineTexts(dashboard));

            OpenCalendar(dashboard);
            // Pressing the calendar button while the calendar is open closes it and brings back
            // the unfiltered timeline.
            On(() => Click(dashboard.FindByName<Button>("btnCalendario")));
            Until(() => !shown.IsVisible && TimelineTexts(dashboard).Contains("Esqueceu o material de Artes"), "the latest timeline");
        }

        [Fact]
        public void CardsOpenTheirPagesAndTheSlipCopiesItsLine()
        {
            var dashboard = SignedIn();

            // All three cards open the same kind of detail page, so only the path at the end of
            // the web view's URL tells them apart, and the header button must lead back after each
            // one.
            foreach (var (text, url) in new[] { ("Reunião de pais e mestres", "/paginas/comunicado/C1"),
                ("Esqueceu o material de Artes", "/paginas/ocorrencia/O1"), ("Prazo: " + Today.AddDays(3).ToString("dd/MM/yyyy"), "/paginas/salavirtual/S1") })
            {
                On(() => Tap(Card(dashboard, text)));
                var detalhes = WaitPage<ComunicadosDetalhes>();
                Assert.EndsWith(url, On(() => ((UrlWebViewSource)detalhes.FindByName<WebView>("comWebView").Source).Url));
                On(() => Click(detalhes.FindByName<Button>("btnCabecalho")));
                WaitPage<Dashboard>();
            }

            On(() => Tap(Card(dashboard, "Ciências (2)")));
            var faltas = WaitPage<Comunicados>();
            // The absence card opens the announcements page, and RowTexts stays empty until a list
            // appears.
            Until(() => RowTexts(faltas).Contains("Ciências"), "the day's absences");
            On(() => Click(faltas.FindByName<Button>("btnCabecalho")));
            WaitPage<Dashboard>();

            On(() => Tap(Card(dashboard, "Matemática: Frações equivalentes; Português: Substantivos próprios e comuns")));
            var aulas = WaitPage<Aulas>();
            // The lessons card opens that day's lessons, which must show the one subject with
            // today's date and not the other subject.
            Until(() => Texts(aulas).Contains("Português") && Texts(aulas).Contains(Today.ToString("dd/MM/yyyy")), "the day's lessons");
            Assert.DoesNotContain("Ciências", Texts(aulas));
            On(() => Click(aulas.FindByName<Button>("btnCabecalho")));
            WaitPage<Dashboard>();

            // The slip's label is found by its leading text, because the date that follows it
            // changes with today.
            var slip = On(() => Descendants(dashboard.FindByName<StackLayout>("stkComunicados")).OfType<Label>()
                .First(l => l.Text != null && l.Text.StartsWith("Boleto a vencer em")));
            On(() => Tap(slip));
            Until(() => Host.ClipBoard.Text == "23790.00101 00000.100304 00000.000003 3 00000000085000", "the slip's line copied");
        }

        [Fact]
        public void BottomMenuSwitchesTheSections()
        {
            var dashboard = SignedIn();
            var menu = On(() => dashboard.FindByName<MenuInferior>("elmMenuInferior"));
            // The bottom menu is pressed only after the unread badge shows and the side menu's
            // MenuPage has its accesses loaded.
            Until(() => On(() => menu.FindByName<BadgeView>("Badge").IsVisible), "the unread badge");
            Until(() => On(() => Application.Current.MainPage is MasterPage master && ((MenuPage)master.Master).ListViewAcessos.ItemsSource != null), "the student's accesses");

            Press(menu, "btnFinanceiro");
            WaitPage<Financeiro>();
            // Each section page carries its own bottom menu, so every later press goes to the one
            // on the page now on screen.
            Press(CurrentMenu(), "btnTransito");
            WaitPage<EstouChegando>();
            Press(CurrentMenu(), "btnMensagem");
            WaitPage<CanalComunicacao>();
            Press(CurrentMenu(), "btnPedagogico");
            WaitPage<Pedagogico>();
            Press(CurrentMenu(), "btnHome");
            var home = WaitPage<Dashboard>();
            Until(() => TimelineTexts(home).Contains("Reunião de pais e mestres"), "the home timeline again");
        }

        [Fact]
        public void BottomMenuRefusesASectionTheStudentLacks()
        {
            // This account's student lacks the arrival section, so the press must show only the
            // refusal and the dashboard must stay on screen.
            var dashboard = SignedIn("joao", "joao123");
            var menu = On(() => dashboard.FindByName<MenuInferior>("elmMenuInferior"));
            Until(() => On(() => ((MenuPage)((MasterPage)Application.Current.MainPage).Master).ListViewAcessos.ItemsSource != null), "the student's accesses");

            Press(menu, "btnTransito");
            Until(() => Alert == "Acesso não disponível", "the refusal");
            Assert.Same(dashboard, Current);
        }

        [Fact]
        public void PushIdOfAUserWithAPhoneIsTaggedAndStored()
        {
            SignedIn();
            var push = (OneSignalImplementation)OneSignal.Current;

            // Sign-in copies the push player id into App.playID and tags the device with the
            // school code and the user's phone number.
            Assert.Equal(push.PlayerId, App.playID);
            Assert.Equal("IXTAVIK", push.Tags["CodEscola"]);
            Assert.Equal("5511988887777", push.Tags["NumeroCel"]);
            Assert.Equal(push.PlayerId, StoredPlayerId());
        }

        [Fact]
        public void PushIdOfAUserWithoutAPhoneIsStored()
        {
            SignedIn("joao", "joao123");

            // This user has no phone, so only the stored id is checked.
            Assert.Equal(((OneSignalImplementation)OneSignal.Current).PlayerId, StoredPlayerId());
        }

        /// <summary>The player id the server holds for the signed-in user, once it holds this install's.</summary>
        static string StoredPlayerId()
        {
            // Stored() makes a new request on each call. The loop checks at most 50 times, 100 ms
            // apart, which is about five seconds, then returns whatever is stored, so a mismatch
            // shows in the caller's assertion.
            var user = Login.UsuarioLocal;
            // An empty id stores nothing and answers with the stored one.
            string Stored() => HeadlessPlatform.Run(() => new APIOneSignal().GravarPlayerID(user.escola, user.login, user.token, "")).playerID;
            for (int i = 0; i < 50 && Stored() != ((OneSignalImplementation)OneSignal.Current).PlayerId; i++)
                Thread.Sleep(100);
            return Stored();
        }

        static void OpenCalendar(Dashboard dashboard)
        {
            On(() => Click(dashboard.FindByName<Button>("btnCalendario")));
            Until(() => dashboard.FindByName<StackLayout>("stkCalendarioDatas").IsVisible, "the calendar");
        }

        /// <summary>
        /// The carousel must be the only child of stkCarousel, since Single throws if there is
        /// another.
        /// </summary>
        static CarouselView Carousel(Dashboard dashboard) =>
            On(() => (CarouselView)dashboard.FindByName<StackLayout>("stkCarousel").Children.Single());

        /// <summary>A swipe: the platform moves the carousel to the item and makes it current.</summary>
        static void Swipe(CarouselView carousel, int index) => On(() =>
        {
            carousel.Position = index;
            carousel.CurrentItem = carousel.ItemsSource.Cast<object>().ElementAt(index);
        });

        /// <summary>Every text the rows of the page's lists show.</summary>
        static List<string> RowTexts(Page page) => On(() => Descendants(page).OfType<ListView>()
            .SelectMany(list => ((ITemplatedItemsView<Cell>)list).TemplatedItems).SelectMany(cell => Texts(cell)).ToList());

        /// <summary>
        /// Returns every text across all the cards in the timeline's layout.
        /// </summary>
        static List<string> TimelineTexts(Dashboard dashboard) =>
            Texts(On(() => dashboard.FindByName<StackLayout>("stkComunicados")));

        /// <summary>The timeline card that shows the text.</summary>
        static View Card(Dashboard dashboard, string text) =>
            Timeline(dashboard).First(card => Texts(card).Contains(text));

        /// <summary>The coloured stripes the calendar draws behind the day.</summary>
        static int Stripes(Calendar calendar, DateTime day) =>
            ((Grid)((Grid)calendar.DayButtons[day.Day - 1].Parent).Children[0]).Children.Count;

        /// <summary>
        /// Returns the first bottom menu found under the page that is on screen now.
        /// </summary>
        static MenuInferior CurrentMenu() =>
            On(() => Descendants(Current).OfType<MenuInferior>().First());

        static void Press(MenuInferior menu, string button) =>
            On(() => Click(menu.FindByName<Button>(button)));
    }
}
