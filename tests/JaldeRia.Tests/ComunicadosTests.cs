/*
 * Drives the announcements page end to end. One test signs in, opens the page from the side menu,
 * walks its three tabs, opens a record's web page and comes back. The other enters from a timeline
 * absence card and goes down to that lesson's page. Both read list rows through Rows, which turns
 * each cell into its texts joined by spaces, so each expected row is written as a date followed by
 * a title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;
using JaldeRia.Views;
using Xamarin.Forms;
using Xunit;

namespace JaldeRia.Tests
{
    public class ComunicadosTests : AppTest
    {
        /// <summary>
        /// Gives the date that lies back days before today, as dd/MM/yyyy, the form in which rows
        /// begin; Day(0) is today and Day(2) is two days earlier, so on the 10th it gives the 8th.
        /// </summary>
        static string Day(int back) => DateTime.Today.AddDays(-back).ToString("dd/MM/yyyy");

        [Fact]
        public void TabsShowTheStudentsListsAndARecordOpensItsPage()
        {
            var dashboard = SignedIn();
            MenuTests.Choose(MenuTests.OpenMenu(dashboard), "COM");
            var page = WaitPage<Comunicados>();
            Assert.Equal("Ana Souza", On(() => page.FindByName<Label>("lblAluno").Text));
            // Rows is empty until a ListView exists, so this waits for all three announcements,
            // which are listed newest first.
            Until(() => Rows(page).Count == 3, "the announcements");
            Assert.Equal(new[] { Day(0) + " Reunião de pais e mestres", Day(2) + " Festa junina", Day(4) + " Calendário de provas" }, Rows(page));

            On(() => Click(page.FindByName<Button>("btnCalendario")));
            Assert.True(On(() => page.FindByName<StackLayout>("stkCalendario").IsVisible));

            On(() => Click(page.FindByName<Button>("btnFaltas")));
            // The first row is matched rather than the count, because the tab shown before this
            // one also had three rows.
            Until(() => Rows(page).FirstOrDefault() == Day(1) + " Ciências", "the absences");
            Assert.Equal(new[] { Day(1) + " Ciências", Day(2) + " Matemática", Day(3) + " Português" }, Rows(page));

            On(() => Click(page.FindByName<Button>("btnOcorrencias")));
            Until(() => Rows(page).FirstOrDefault() == Day(1) + " Esqueceu o material de Artes", "the occurrences");
            Assert.Equal(3, Rows(page).Count);

            // Row 1 is the second occurrence, and its detail page loads that record's web page,
            // whose URL ends in the record's id.
            TapRow(page, 1);
            var detail = WaitPage<ComunicadosDetalhes>();
            var web = On(() => detail.FindByName<WebView>("comWebView"));
            Assert.Equal("Ocorrência", On(() => detail.FindByName<Label>("lblCabecalho").Text));
            Assert.EndsWith("/paginas/ocorrencia/O2", On(() => ((UrlWebViewSource)web.Source).Url));

            // A link followed inside the record goes to the browser instead.
            var link = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "http://127.0.0.1/portaria");
            // The navigating event is raised directly through the controller, and the handler must
            // set Cancel and pass the URI to the platform's opener.
            On(() => ((IWebViewController)web).SendNavigating(link));
            Assert.True(link.Cancel);
            Assert.Equal("http://127.0.0.1/portaria", HeadlessPlatform.LastOpenedUri.ToString());

            On(() => Click(detail.FindByName<Button>("btnCabecalho")));
            // Going back returns the same page instance rather than a new one.
            Assert.Same(page, WaitPage<Comunicados>());
            On(() => Click(page.FindByName<Button>("btnCabecalho")));
            WaitPage<Dashboard>();
        }

        [Fact]
        public void TimelineAbsenceCardShowsThatDaysAbsenceAndItsLesson()
        {
            var dashboard = SignedIn();
            // Picks the timeline card whose texts include that subject with its absence count.
            var card = On(() => Timeline(dashboard).First(v => Texts(v).Contains("Português (1)")));
            On(() => Tap(card));
            var page = WaitPage<Comunicados>();
            Until(() => Rows(page).Count == 1, "that day's absence");
            Assert.Equal(Day(3) + " Português", Rows(page).Single());

            TapRow(page, 0);
            var lesson = WaitPage<AulasDetalhes>();
            // Texts returns the lesson page's labels in screen order: the header, the date, the
            // homework heading and its value, then the content heading and its value.
            Assert.Equal(new[] { "Falta - Português", Day(3), "Tarefa de casa:", "Não consta!", "Conteúdo:", "Leitura em voz alta" }, Texts(lesson));

            On(() => Click(lesson.FindByName<Button>("btnCabecalho")));
            WaitPage<Comunicados>();
        }

        /// <summary>
        /// Returns the single ListView inside stkComunicados, or null while the page has not added
        /// one yet.
        /// </summary>
        static ListView List(Page page) =>
            On(() => page.FindByName<StackLayout>("stkComunicados").Children.OfType<ListView>().SingleOrDefault());

        /// <summary>The rows of the list on screen, each as its texts joined by spaces.</summary>
        static List<string> Rows(Page page) => On(() => List(page) == null ? new List<string>()
            : ((ITemplatedItemsView<Cell>)List(page)).TemplatedItems.Cast<Cell>().Select(c => string.Join(" ", Texts(c))).ToList());

        /// <summary>
        /// Taps by index only and passes no cell.
        /// </summary>
        static void TapRow(Page page, int index) => On(() => List(page).NotifyRowTapped(index, null));
    }
}
