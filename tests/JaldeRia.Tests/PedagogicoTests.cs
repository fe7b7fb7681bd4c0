/*
 * Drives the pedagogical hub and the pages it opens (report card, partial grades, lessons and
 * notices) through a signed-in session, and checks the texts each screen shows. Each test starts
 * from OpenPedagogico, which signs in, waits for the home page's students and taps the hub button
 * in the bottom menu. The hub's rows are then read through List and Rows and tapped with TapRow.
 * Student and term changes go through Move, which sets a carousel's position before its current
 * item. Screen texts are compared as flat sequences from Texts, Grid and Header, and each expected
 * change is awaited with Until before it is asserted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Accordion;
using Xamarin.Forms;
using Xunit;

namespace JaldeRia.Tests
{
    public class PedagogicoTests : AppTest
    {
        /// <summary>
        /// The fourth access row's label, kept in one constant because the row order changes
        /// between students and the same text is both compared and tapped.
        /// </summary>
        const string Comunicados = "Comunicados - Faltas - Ocorrências";

        [Fact]
        public void HubListsTheStudentsAccessesAndSwitchingStudentReloadsThem()
        {
            var hub = OpenPedagogico();
            // The first student's accesses, in the order the hub lists them for that student.
            Assert.Equal(new[] { "Aulas", "Notas", "Boletim", Comunicados }, Rows(hub));

            var alunos = On(() => hub.FindByName<StackLayout>("stkCarousel").Children.OfType<CarouselView>().Single());
            // Index 1 selects the second student, whose accesses come back in a different order,
            // with Aulas last.
            Move(alunos, 1);
            Until(() => Rows(hub).SequenceEqual(new[] { "Notas", "Boletim", Comunicados, "Aulas" }), "Pedro's accesses, Aulas from SV");
            // The switch is shared beyond the hub: the dashboard's static selected student now
            // carries the second student's code.
            Assert.Equal("1002", Dashboard.AlunoSelecionado.codigo);

            // Back from a page the hub keeps the student chosen.
            TapRow(hub, "Boletim");
            var boletim = WaitPage<Boletim>();
            // Skipping the three column headings leaves the first subject's row: its name, two
            // grades and the average.
            Until(() => Grid(boletim).Skip(3).Take(4).SequenceEqual(new[] { "Matemática", "5,0", "6,0", "5,3" }), "Pedro's report card");
            On(() => Click(boletim.FindByName<Button>("btnCabecalho")));
            // Assert.Same shows the header button returns to the very same hub instance, so its
            // carousel can still hold the second student.
            Assert.Same(hub, WaitPage<Pedagogico>());
            // Rows are awaited before the order is compared again, so the check does not read the
            // list while it is still empty.
            Until(() => Rows(hub).Count > 0, "the accesses again");
            Assert.Equal(new[] { "Notas", "Boletim", Comunicados, "Aulas" }, Rows(hub));

            TapRow(hub, Comunicados);
            WaitPage<JaldeRia.Views.Comunicados>();
        }

        [Fact]
        public void StudentWithNoAccessGetsAnEmptyMenuAndHubWithoutAnError()
        {
            // Lia's password has a '#', which signs in only when sent escaped.
            SignIn(OpenLogin(), "lia", "lia#2024");
            var dashboard = WaitPage<Dashboard>();
            // Waiting for the carousels first means the menu is read only after the home page has
            // its student.
            Until(() => App.Locator.Dashboard.CarouselViews != null, "the student on the home page");
            var menu = MenuTests.OpenMenu(dashboard);
            // Assert.Empty fails on a null source, so the menu must get an empty list of items,
            // not null.
            Assert.Empty(On(() => (IEnumerable<Views.Menu.MenuPageItem>)menu.ListViewAcessos.ItemsSource));
            // The menu is closed before the bottom bar is tapped, so the dashboard is the page
            // being driven.
            On(() => ((Views.Menu.MasterPage)Application.Current.MainPage).IsPresented = false);
            On(() => Click(dashboard.FindByName<Elements.MenuInferior>("elmMenuInferior").FindByName<Button>("btnPedagogico")));
            var hub = WaitPage<Pedagogico>();
            // The ListView itself is awaited instead of rows, because an empty list never gets any
            // rows.
            Until(() => List(hub) != null, "the hub's empty list");
            Assert.Empty(Rows(hub));
            // A null Alert shows that no error dialog was raised for the empty result.
            Assert.Null(Alert);
        }

        [Fact]
        public void ReportCardOpensOnTermOneAndChoosingATermLoadsIt()
        {
            TapRow(OpenPedagogico(), "Boletim");
            var boletim = WaitPage<Boletim>();
            // Term 1 shows without any choice: the headings P1, T1 and Média, then the first
            // subject's row.
            Until(() => Grid(boletim).Take(7).SequenceEqual(new[] { "P1", "T1", "Média", "Matemática", "8,0", "7,0", "7,7" }), "term 1's grid");
            var terms = On(() => boletim.FindByName<CarouselView>("carTrimestre"));
            Assert.Equal(new[] { "1º Bimestre", "2º Bimestre", "3º Bimestre", "4º Bimestre" },
                On(() => ((IEnumerable)terms.ItemsSource).Cast<FaseModel>().Select(f => f.descricao).ToList()));

            // Index 1 is the second of the carousel's four FaseModel items.
            Move(terms, 1);
            Until(() => Grid(boletim).Take(7).SequenceEqual(new[] { "P1", "T1", "Média", "Matemática", "6,5", "9,0", "7,3" }), "term 2's grid");
            // Three headings plus four texts per subject: 3 + 3 * 4 = 15, so term 2 lists exactly
            // three subjects.
            Assert.Equal(3 + 3 * 4, Grid(boletim).Count);
        }

        [Fact]
        public void PartialGradesShowASectionPerSubjectAndAnAssessmentsDetailsOnTap()
        {
            TapRow(OpenPedagogico(), "Notas");
            var notas = WaitPage<Notas>();
            // Each header joins subject and average with a space, for example Matemática 7,7; the
            // first header appearing marks the term as loaded.
            Until(() => Header(notas, 0) == "Matemática 7,7", "term 1's sections");
            Assert.Equal(new[] { "Matemática 7,7", "Português 9,3", "Ciências 7,3" }, Enumerable.Range(0, 3).Select(i => Header(notas, i)));

            // Here terms are buttons in stkTrimestres and are picked by their text, unlike the
            // carousel in the report card.
            On(() => Click(notas.FindByName<StackLayout>("stkTrimestres").Children.OfType<Button>().Single(b => b.Text == "2º Bimestre")));
            Until(() => Header(notas, 0) == "Matemática 7,3", "term 2's sections");

            var secao = On(() => Descendants(notas).OfType<NotasAccordionSectionView>().First());
            // Tapping the header (child 0) expands the section and makes its body (child 1)
            // visible.
            On(() => Tap((View)secao.Children[0]));
            Assert.True(On(() => secao.Children[1].IsVisible));
            var avaliacoes = On(() => Descendants(secao).OfType<ListView>().Single());
            // Tapping row 0 raises an alert whose message puts the assessment's description and
            // weight on separate lines.
            On(() => avaliacoes.NotifyRowTapped(0, null));
            Until(() => Alert == "Prova bimestral\nPeso: 2", "the assessment's details");
            // The title joins the assessment's code and its date, which is expected 160 days
            // before today in dd/MM/yyyy form.
            Assert.Equal("P1-" + DateTime.Today.AddDays(-160).ToString("dd/MM/yyyy"),
                On(() => ((UserDialogsImplementation)UserDialogs.Instance).CurrentAlert.Title));
        }

        [Fact]
        public void PartialGradesOfATermNotGradedYetSayThereAreNone()
        {
            var hub = OpenPedagogico();
            // Moves to the second student, whose fourth term has no grades.
            Move(On(() => hub.FindByName<StackLayout>("stkCarousel").Children.OfType<CarouselView>().Single()), 1);
            Until(() => Rows(hub).Contains("Notas"), "Pedro's accesses");
            TapRow(hub, "Notas");
            var notas = WaitPage<Notas>();
            Until(() => Header(notas, 0) == "Matemática 5,3", "Pedro's term 1");
            On(() => Click(notas.FindByName<StackLayout>("stkTrimestres").Children.OfType<Button>().Single(b => b.Text == "4º Bimestre")));
            // Both must hold: the empty message shows and the loading mask is gone, so a mask left
            // open after an empty result fails the test.
            Until(() => Texts(notas).Contains("Nenhuma nota encontrada.") && !((UserDialogsImplementation)UserDialogs.Instance).IsLoading, "no grade and no loading mask");
        }

        [Fact]
        public void LessonsListTheLatestDaysAndALessonOpensItsDetails()
        {
            TapRow(OpenPedagogico(), "Aulas");
            var aulas = WaitPage<Aulas>();
            string hoje = DateTime.Today.ToString("dd/MM/yyyy");
            // After the first two texts, the first lesson card reads as its heading, the subject
            // and today's date.
            Until(() => Texts(aulas).Skip(2).Take(3).SequenceEqual(new[] { "Aula do Dia", "Matemática", hoje }), "today's lessons first");
            // The page shows eight lesson cards for the latest days.
            Assert.Equal(8, On(() => aulas.FindByName<StackLayout>("stkAulas").Children.Count));

            // The first card is today's lesson, so its details must show today's date.
            On(() => Tap(aulas.FindByName<StackLayout>("stkAulas").Children[0]));
            var detalhes = WaitPage<AulasDetalhes>();
            Assert.Equal(new[] { "Matemática", hoje, "Tarefa de casa:", "exercícios 1 a 5 da pág. 42", "Conteúdo:", "Frações equivalentes" },
                Texts(detalhes));
            // The date and the texts in the theme's title colour (labeltitulo).
            Assert.All(new[] { "lblData", "lblTarefa", "lblConteudo" },
                name => Assert.Equal(Color.FromHex("#0D47A1"), On(() => detalhes.FindByName<Label>(name).TextColor)));
        }

        [Theory]
        [InlineData(1, new[] { "Aula do Dia", "Ciências", "{0}", "Sala Virtual", "Ciências", "Prazo: {1}" })]
        [InlineData(5, new[] { "Nenhuma aula encontrada." })]
        public void LessonsOfADayListOnlyThatDay(int diasAtras, string[] esperado)
        {
            var hub = OpenPedagogico();
            DateTime dia = DateTime.Today.AddDays(-diasAtras);
            // The page is built directly with a date, which opens the lessons of that single day.
            On(() => hub.Navigation.PushModalAsync(new Aulas(dia), false));
            var aulas = WaitPage<Aulas>();
            var linhas = esperado.Select(t => string.Format(t, dia.ToString("dd/MM/yyyy"), DateTime.Today.AddDays(7).ToString("dd/MM/yyyy")));
            // The remaining texts must match exactly, so a lesson from any other day fails the
            // test.
            Until(() => Texts(aulas).Skip(2).SequenceEqual(linhas), "only that day's lessons");
        }

        /// <summary>
        /// Signs in and, once the home page has the students, opens the hub from its bottom menu
        /// and waits for its list. (The home timeline is not awaited: it is at times cleared by the
        /// home page's own student carousel, which is drawn by a separate polling loop.)
        /// </summary>
        static Pedagogico OpenPedagogico()
        {
            SignIn(OpenLogin(), "maria", "maria123");
            var dashboard = WaitPage<Dashboard>();
            Until(() => App.Locator.Dashboard.CarouselViews != null, "the students on the home page");
            On(() => Click(dashboard.FindByName<Elements.MenuInferior>("elmMenuInferior").FindByName<Button>("btnPedagogico")));
            var hub = WaitPage<Pedagogico>();
            // Rows filled means the hub's list has realised its templated cells.
            Until(() => Rows(hub).Count > 0, "the pedagogical accesses");
            return hub;
        }

        /// <summary>
        /// SingleOrDefault gives null until the hub adds its ListView, and Rows turns that into an
        /// empty list.
        /// </summary>
        static ListView List(Pedagogico hub) =>
            On(() => hub.FindByName<StackLayout>("stkPedagogico").Children.OfType<ListView>().SingleOrDefault());

        /// <summary>
        /// Every text of each realised ViewCell is collected, so a row with several labels adds
        /// several entries.
        /// </summary>
        static List<string> Rows(Pedagogico hub) => On(() => List(hub) is { } list
            ? ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<ViewCell>().SelectMany(c => Texts(c.View)).ToList()
            : new List<string>());

        /// <summary>
        /// The index is the label's position in Rows, which matches a row only while each row adds
        /// one text; an unknown label gives -1.
        /// </summary>
        static void TapRow(Pedagogico hub, string acesso) => On(() => List(hub).NotifyRowTapped(Rows(hub).IndexOf(acesso), null));

        /// <summary>Swipes a carousel to an item, as the platform does: position first, then the item.</summary>
        static void Move(CarouselView carousel, int index) => On(() =>
        {
            carousel.Position = index;
            carousel.CurrentItem = ((IList)carousel.ItemsSource)[index];
        });

        /// <summary>The report card's grid texts after its "Disciplinas" heading.</summary>
        static List<string> Grid(Boletim page) =>
            Texts(On(() => page.FindByName<StackLayout>("stkDisciplinas"))).SkipWhile(t => t != "Disciplinas").Skip(1).ToList();

        /// <summary>Subject and grade in the header of the i-th accordion section.</summary>
        static string Header(Notas page, int i) => On(() =>
        {
            // ElementAtOrDefault returns null before the i-th section exists, so Until can poll
            // Header without it throwing.
            var secao = Descendants(page).OfType<NotasAccordionSectionView>().ElementAtOrDefault(i);
            return secao == null ? null : string.Join(" ", Texts((Element)secao.Children[0]));
        });
    }
}
