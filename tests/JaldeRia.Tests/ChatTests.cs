/*
 * UI tests of the chat area. Each test signs in from a fresh install, opens the channel list from
 * the bottom menu, and checks what the channel, contact and conversation pages show against the
 * texts the school API serves for this user. Rows are read through FinanceiroTests' row helpers.
 * Unread counts are read from the list's templated cells, and stored channels straight from the
 * local SQLite table. Offline swaps the API address for an unreachable one around a step and
 * restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models.Chat;
using JaldeRia.Views;
using JaldeRia.Views.Chat;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace JaldeRia.Tests
{
    public class ChatTests : AppTest
    {
        [Fact]
        public void ChannelsAreListedStoredAndOpenAfterAStudentSwitch()
        {
            var canais = OpenChannels();
            Until(() => Names(Rows(canais)).SequenceEqual(new[] { "Professores", "Turma 5A", "Avisos da Direção", "Secretaria" }), "Ana's channels");
            // The four listed channels must be stored as rows with ids 1 to 4, in that order.
            Until(() => StoredChannels().SequenceEqual(new int?[] { 1, 2, 3, 4 }), "the channels stored");

            // Moving the carousel to index 1 selects the second student, whose list has only two
            // of the channels.
            FinanceiroTests.MoveCarousel(canais, 1);
            Until(() => Names(Rows(canais)).SequenceEqual(new[] { "Professores", "Avisos da Direção" }), "Pedro's channels");
            // Stored gives the stored Qtd as text, and a hidden count badge reads "0". So a stored
            // zero still matches a row that shows no count.
            Until(() => Stored(1) == Unread(canais, "Professores"), "Pedro's unread count stored");
            // Index 1 of the two rows is "Avisos da Direção".
            FinanceiroTests.TapRow(Rows(canais), 1);
            var mensagens = WaitPage<Mensagens>();
            Until(() => Texts(Conversation(mensagens)).Contains("Não haverá aula na segunda-feira (feriado municipal)."), "the notices");
            Assert.Equal("Avisos da Direção", On(() => mensagens.FindByName<Label>("lblCabecalho").Text));
            // The user cannot write in this channel, so its message editor stays disabled.
            Assert.False(On(() => mensagens.FindByName<Editor>("txtMensagem").IsEnabled));
        }

        [Fact]
        public void ChannelsOpenAfterTheAppIsStartedAgain()
        {
            OpenChannels();
            Until(() => StoredChannels().Count == 4, "the channels stored");
            // The database and stored user are kept while the static caches are reset. The
            // dashboard then appears without a sign-in, and the channel list must be rebuilt from
            // what was stored or fetched again.
            StartApp(keepStoredUser: true);
            var canais = FinanceiroTests.OpenFromBottomMenu<CanalComunicacao>(WaitPage<Dashboard>(), "gridMensagem");
            Assert.IsType<Mensagens>(OpenChannel<Page>(canais, "Turma 5A"));
        }

        [Fact]
        public void PerContactChannelListsItsContactsOrSaysThereIsNone()
        {
            var canais = OpenChannels();
            var grupo = OpenChannel<CanalGrupo>(canais, "Professores");
            // A contact row's first two texts are the contact's name and subjects.
            Until(() => FinanceiroTests.RowTexts(Rows(grupo)).Count == 2, "the channel's contacts");
            Assert.Equal(new[] { "Prof. Carla Mendes", "Matemática" }, FinanceiroTests.RowTexts(Rows(grupo))[0].Take(2));
            Assert.Equal(new[] { "Prof. Rui Barros", "Português, História" }, FinanceiroTests.RowTexts(Rows(grupo))[1].Take(2));

            On(() => Click(grupo.FindByName<Button>("btnCabecalho")));
            // Same instance, not merely the same type: the header button must return to the
            // existing channel page.
            Assert.Same(canais, WaitPage<CanalComunicacao>());
            OpenChannel<CanalGrupo>(canais, "Secretaria");
            // A channel without active contacts shows this alert instead of opening a contact
            // page, and the list page stays on screen.
            Until(() => Alert == "O canal selecionado não possui nenhum contato ativo.", "the no-contact notice");
            Assert.Same(canais, WaitPage<CanalComunicacao>());
        }

        [Fact]
        public void ConversationShowsDaysAndSidesAndMarksItRead()
        {
            var canais = OpenChannels();
            var grupo = OpenChannel<CanalGrupo>(canais, "Professores");
            Until(() => FinanceiroTests.RowTexts(Rows(grupo)).Count == 2, "the channel's contacts");
            // A contact row's third text is its unread count. The second contact's count is kept
            // for the check at the end.
            Assert.Equal("1", FinanceiroTests.RowTexts(Rows(grupo))[0][2]);
            string rui = FinanceiroTests.RowTexts(Rows(grupo))[1][2];

            FinanceiroTests.TapRow(Rows(grupo), 0);
            var mensagens = WaitPage<Mensagens>();
            Until(() => Texts(Conversation(mensagens)).Contains("Lembrete: trazer régua amanhã."), "the conversation");
            // Older days are headed day-month-year without zero padding, so the 7th of March reads
            // "7-3-" followed by the year. The current day is headed "Hoje".
            var dia = DateTime.Today.AddDays(-3);
            var texts = Texts(Conversation(mensagens));
            // Texts containing two spaces are the sender lines under the bubbles. They are left
            // out here, and one of them is checked by index next.
            Assert.Equal(new[] { dia.Day + "-" + dia.Month + "-" + dia.Year, "Bom dia! A Ana foi muito bem na prova de frações.",
                "Que ótimo, obrigada pelo retorno!", "Hoje", "Lembrete: trazer régua amanhã." }, texts.Where(t => !t.Contains("  ")));
            Assert.StartsWith("Maria Souza  ", texts[4]);
            // Bubbles are aligned Start or End, and the three here alternate.
            Assert.Equal(new[] { LayoutAlignment.Start, LayoutAlignment.End, LayoutAlignment.Start }, Sides(mensagens));

            On(() => Click(mensagens.FindByName<Button>("btnCabecalho")));
            On(() => Click(WaitPage<CanalGrupo>().FindByName<Button>("btnCabecalho")));
            // Opening the first contact's conversation marks its single message read. The
            // channel's count must then equal the second contact's alone.
            Until(() => Rows(canais) != null && Unread(canais, "Professores") == rui, "the channel's unread count without Carla's");
        }

        [Fact]
        public void SendingShowsTheMessageAsTheUsersOwnButNotAnEmptyOne()
        {
            var mensagens = OpenChannel<Mensagens>(OpenChannels(), "Turma 5A");
            Until(() => Texts(Conversation(mensagens)).Contains("A autorização do Lucas já foi enviada."), "the class conversation");
            // Pressing send with an empty editor must add nothing and leave the page's message
            // list in place.
            On(() => Click(mensagens.FindByName<Button>("btnMensagem")));
            Assert.NotNull(On(() => App.Locator.CanalMensagem.Mensagens));

            // A random suffix makes the text unique, so Contains finds this run's message and not
            // one sent earlier to the shared server.
            string texto = "Ana levará a autorização #2 amanhã " + Guid.NewGuid().ToString("N").Substring(0, 6);
            On(() => { mensagens.FindByName<Editor>("txtMensagem").Text = texto; Click(mensagens.FindByName<Button>("btnMensagem")); });
            Until(() => Texts(Conversation(mensagens)).Contains(texto), "the message sent");
            Assert.Equal(LayoutAlignment.End, Sides(mensagens).Last());
            Assert.Equal("", On(() => mensagens.FindByName<Editor>("txtMensagem").Text));
        }

        [Fact]
        public void ANetworkFailureWhileSendingOrListingContactsKeepsTheUserSignedIn()
        {
            var canais = OpenChannels();
            var mensagens = OpenChannel<Mensagens>(canais, "Turma 5A");
            Until(() => Texts(Conversation(mensagens)).Contains("A autorização do Lucas já foi enviada."), "the class conversation");
            // Sending while offline must leave the user on the same conversation page.
            Offline(() => On(() => { mensagens.FindByName<Editor>("txtMensagem").Text = "Até amanhã"; Click(mensagens.FindByName<Button>("btnMensagem")); }));
            Assert.Same(mensagens, Current);

            On(() => Click(mensagens.FindByName<Button>("btnCabecalho")));
            Until(() => Names(Rows(canais)).Contains("Professores"), "the channels again");
            // Listing contacts offline still reaches the contact page, and the stored user stays
            // signed in.
            Offline(() => OpenChannel<CanalGrupo>(canais, "Professores"));
            Assert.IsType<CanalGrupo>(Current);
            Assert.NotNull(Login.UsuarioLocal);
        }

        /// <summary>Runs a step with the student API unreachable until its failure has been shown and the page's retries ran.</summary>
        static void Offline(Action step)
        {
            string api = APIInformation.UrlAcessoEducacionalWeb;
            // Clears any dialog first, so the wait below sees only a failure this step shows.
            On(() => UserDialogs.Instance.Alert(null).Dispose());
            // Loopback port 1 normally has no listener, so requests fail at once instead of timing
            // out.
            APIInformation.UrlAcessoEducacionalWeb = "http://127.0.0.1:1/WebAPI/";
            try
            {
                // The address is restored in finally, so later steps and tests reach the API even
                // when this step's wait fails.
                step();
                Until(() => Alert != null, "the failure shown");
                // The fixed pause lets the page's retries run against the dead address before the
                // real one comes back.
                Thread.Sleep(2000);
            }
            finally
            {
                APIInformation.UrlAcessoEducacionalWeb = api;
            }
        }

        /// <summary>Signs in and opens the bottom menu's Mensagem, as on a fresh start.</summary>
        static CanalComunicacao OpenChannels()
        {
            var dashboard = FinanceiroTests.SignedInAsMaria();
            return FinanceiroTests.OpenFromBottomMenu<CanalComunicacao>(dashboard, "gridMensagem");
        }

        static T OpenChannel<T>(CanalComunicacao canais, string nome) where T : Page
        {
            // Waits until the channel is listed, then taps its row by its position in the names.
            Until(() => Names(Rows(canais)).Contains(nome), nome + " listed");
            FinanceiroTests.TapRow(Rows(canais), Names(Rows(canais)).IndexOf(nome));
            return WaitPage<T>();
        }

        static ListView Rows(Page page) => On(() =>
            page.FindByName<StackLayout>(page is CanalGrupo ? "stkCanalGrupo" : "stkCanalCom").Children.OfType<ListView>().SingleOrDefault());

        static List<string> Names(ListView list) => FinanceiroTests.RowTexts(list).Select(r => r[0]).ToList();

        /// <summary>The unread count a channel's row shows ("0" when hidden), or null while the row is not listed.</summary>
        static string Unread(CanalComunicacao canais, string nome) => On(() =>
        {
            // Cells are matched through their bound CanalModel by channel name. The last Label in
            // a cell is the unread count.
            var rows = ((ITemplatedItemsView<Cell>)Rows(canais)).TemplatedItems;
            var cell = Enumerable.Range(0, rows.Count).Select(i => rows[i]).FirstOrDefault(c => ((CanalModel)c.BindingContext).nomeCanal == nome);
            var qtd = cell == null ? null : Descendants(cell).OfType<Label>().Last();
            return qtd == null ? null : qtd.IsVisible ? qtd.Text : "0";
        });

        static StackLayout Conversation(Mensagens page) => On(() => page.FindByName<StackLayout>("stkMensagens"));

        /// <summary>The side of each message bubble, in order.</summary>
        static List<LayoutAlignment> Sides(Mensagens page) => On(() =>
            Conversation(page).Children.OfType<StackLayout>().Where(s => s.Children.FirstOrDefault() is Frame)
                .Select(s => s.HorizontalOptions.Alignment).ToList());

        static List<CanalModel> StoredRows() => On(() => DependencyService.Get<ISQLite>().GetConnection().Table<CanalModel>().ToList());

        static List<int?> StoredChannels() => StoredRows().Select(c => c.idCanal).ToList();

        /// <summary>
        /// Single throws when the id is missing or stored more than once.
        /// </summary>
        static string Stored(int idCanal) => StoredRows().Single(c => c.idCanal == idCanal).Qtd.ToString();
    }
}
