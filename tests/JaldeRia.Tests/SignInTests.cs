/*
 * Covers signing in and out: the intro slide leading to login, good and bad credentials, a
 * guardian with no student, an unreachable server and school lookup, the login page's themed
 * heights, a stored user reopening the dashboard, and the sign-out dialog. Tests open the login
 * page with OpenLogin, submit with SignIn and then wait for either a page or an alert text. Stored
 * state is read back through a new Database, whose GetUser is followed by reading
 * Login.UsuarioLocal. Tests that swap a connection or a URL restore it in a finally block, so
 * later tests see the usual server again.
 */
using System.Linq;
using Headless;
using JaldeRia.API;
using JaldeRia.Data;
using JaldeRia.Host;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Introducao;
using JaldeRia.Views.Menu;
using JaldeRia.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace JaldeRia.Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void IntroSlideTapOpensLoginWhenNobodyIsSignedIn()
        {
            StartApp();
            var slide = WaitPage<IntroUm>();
            // With no stored user, tapping the slide's content leads to login.
            On(() => Tap((View)slide.Content));
            WaitPage<Login>();
        }

        [Fact]
        public void GoodCredentialsStoreTheUserAndOpenTheDashboard()
        {
            var login = OpenLogin();
            // The school must be stored before signing in; a style of 3 shows the school lookup
            // has finished.
            Until(() => new Database().GetColegio()?.estilo == 3, "the school stored with its style");
            SignIn(login, "maria", "maria123");

            WaitPage<Dashboard>();
            Assert.IsType<MasterPage>(On(() => Application.Current.MainPage));
            // GetUser is called for its effect, and Login.UsuarioLocal is what gets returned.
            var stored = On(() => { new Database().GetUser(); return Login.UsuarioLocal; });
            Assert.Equal("maria", stored.login);
            // A non-empty token shows the server's answer was stored, not just the typed login.
            Assert.False(string.IsNullOrEmpty(stored.token));
        }

        [Theory]
        [InlineData("", "maria123", "Informe o usuário.")]
        [InlineData("maria", "", "Informe a senha.")]
        [InlineData("maria", "errada", "Erro ao autenticar o usuário. Verifique o seu login!")]
        public void BadInputIsRefusedWithTheCommandsMessage(string user, string password, string message)
        {
            var login = OpenLogin();
            SignIn(login, user, password);
            Until(() => Alert == message, message);
            // The login page stays current after every refusal.
            Assert.Same(login, Current);
        }

        [Fact]
        public void GuardianWithNoStudentIsToldNoneWasFound()
        {
            SignIn(OpenLogin(), "rita", "rita123");
            WaitPage<Dashboard>();
            // The dashboard still opens, and the message follows on it.
            Until(() => Alert == "Nenhum aluno encontrado.", "the no-student message");
        }

        [Fact]
        public void SignInWithTheServerDownAsksToCheckTheConnection()
        {
            var login = OpenLogin();
            // The registered connection is saved so the finally block can put it back.
            var online = DependencyService.Get<IConnection>();
            // The connection now targets loopback port 1, so sign-in requests fail to connect.
            DependencyService.RegisterSingleton<IConnection>(new Connection(new System.Uri("http://127.0.0.1:1")));
            try
            {
                SignIn(login, "maria", "maria123");
                Until(() => Alert == "Verifique sua conexão com a Internet.", "the connection message");
                Assert.Same(login, Current);
            }
            finally
            {
                DependencyService.RegisterSingleton(online);
            }
        }

        [Fact]
        public void SchoolLookupFailingIsShownWithoutCrashing()
        {
            // The platform's error count is taken before start, so the test can show the failed
            // lookup added no error.
            int errors = HeadlessPlatform.Errors.Count;
            string una = APIInformation.UrlAcessoUnaEducacao;
            APIInformation.UrlAcessoUnaEducacao = "http://127.0.0.1:1/apicss";
            try
            {
                StartApp();
                // Moving to the last intro page opens login, which runs the school lookup against
                // the failing URL.
                On(() => { var intro = (CarouselPage)Application.Current.MainPage; intro.CurrentPage = intro.Children.Last(); });
                WaitPage<Login>();
                Until(() => Alert != null, "the lookup's failure shown");
                Assert.Equal(errors, HeadlessPlatform.Errors.Count);
            }
            finally
            {
                APIInformation.UrlAcessoUnaEducacao = una;
            }
        }

        [Fact]
        public void LoginFieldsAndButtonTakeTheThemesHeightsInPixels()
        {
            var login = OpenLogin();
            // The heights come from the theme, so the test waits for the button's height before
            // reading the entry's.
            Until(() => On(() => login.FindByName<Button>("btnEntrar").HeightRequest) == 45, "the button's height");
            Assert.Equal(40, On(() => login.FindByName<Entry>("txtUsuario").HeightRequest));
        }

        [Fact]
        public void StoredUserOpensTheDashboardOnTheNextStart()
        {
            SignedIn();
            // keepStoredUser keeps the user that SignedIn stored, so start goes straight to the
            // dashboard.
            StartApp(keepStoredUser: true);
            var dashboard = WaitPage<Dashboard>();
            // More than one timeline entry shows the home page has loaded its data.
            Until(() => Timeline(dashboard).Count > 1, "the home timeline");
        }
    
        [Fact]
        public void ConfirmingSignOutClearsTheUserAndReturnsToLogin()
        {
            var dialog = OpenSignOutDialog();
            On(() => Click(dialog.FindByName<Button>("btnConfirmaClose")));

            WaitPage<Login>();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Null(On(() => { new Database().GetUser(); return Login.UsuarioLocal; }));
            // After sign-out the login view model still holds the school code.
            Assert.Equal("IXTAVIK", App.Locator.Login.Colegio);
        }

        [Fact]
        public void CancellingSignOutKeepsTheUser()
        {
            var dialog = OpenSignOutDialog();
            On(() => Click(dialog.FindByName<Button>("btnCancelarClose")));

            // Cancel only closes the popup: the dashboard stays current and the user stays stored.
            Until(() => PopupNavigation.Instance.PopupStack.Count == 0, "the dialog closed");
            Assert.IsType<Dashboard>(Current);
            Assert.Equal("maria", On(() => { new Database().GetUser(); return Login.UsuarioLocal.login; }));
        }

        /// <summary>The menu's "Trocar Usuario" row, tapped from the Dashboard.</summary>
        static DialogSair OpenSignOutDialog()
        {
            SignedIn();
            On(() =>
            {
                // The menu is shown first, as a user opens it before tapping stkSair.
                MasterPage.ShowMaster();
                var menu = (MenuPage)((MasterPage)Application.Current.MainPage).Master;
                Tap(menu.FindByName<StackLayout>("stkSair"));
            });
            // Exactly one popup is the sign-out dialog, which is returned for its buttons to be
            // tapped.
            Until(() => PopupNavigation.Instance.PopupStack.Count == 1, "the sign-out dialog");
            return (DialogSair)PopupNavigation.Instance.PopupStack[0];
        }
    }
}
