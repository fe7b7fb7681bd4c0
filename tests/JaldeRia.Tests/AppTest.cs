using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using Headless;
using JaldeRia.Data;
using JaldeRia.Views;
using Xamarin.Forms;
using Xunit;

namespace JaldeRia.Tests
{
    /// <summary>
    /// Drives the running app as a user would: everything that touches pages runs on the app's
    /// main thread, and each step waits until what the user should see is there.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest
    {
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        protected static T On<T>(Func<T> func) => HeadlessPlatform.Invoke(func);

        protected static void On(Action action) => HeadlessPlatform.Invoke(action);

        protected static Page Current => HeadlessPlatform.CurrentPage;

        protected static void Until(Func<bool> condition, string what)
        {
            Assert.True(HeadlessPlatform.WaitUntil(condition, Patience), "Waited in vain for: " + what
                + "; alert: " + Alert + "; errors: " + string.Join(" | ", HeadlessPlatform.Errors.Skip(HeadlessPlatform.Errors.Count - 3)));
        }

        protected static T WaitPage<T>() where T : Page
        {
            Until(() => HeadlessPlatform.CurrentPage is T, typeof(T).Name + " on screen");
            return (T)Current;
        }

        /// <summary>
        /// Starts the app as the host does. Unless the stored user is kept, the local database is
        /// emptied first, as on a fresh install.
        /// </summary>
        protected static void StartApp(bool keepStoredUser = false)
        {
            // Lets the previous test's screen finish loading, its theme included, so its replies
            // don't reach this app (the theme is written to whichever application is current).
            HeadlessPlatform.WaitUntil(() => !((UserDialogsImplementation)UserDialogs.Instance).IsLoading
                && (Application.Current == null || Application.Current.Resources.Count > 0), TimeSpan.FromSeconds(5));
            On(() =>
            {
                if (!keepStoredUser)
                    new Database().DropDatabase();
                Login.UsuarioLocal = null;
                Login.notificacoes = null;
                Dashboard.AlunoSelecionado = null;
                Dashboard.AlunoChanged = false;
                Views.Chat.CanalComunicacao.canaisLocal = null;
                Dashboard.VoltarClicked = false;
                Dashboard.MenuInferiorAtivo = false;
                App.playID = null;
                SimpleIoc.Default.Reset();
                UserDialogs.Instance.Alert(null).Dispose();
                HeadlessPlatform.LoadApplication(new App());
            });
        }

        /// <summary>Swipes the intro slides to their end, which opens the Login page.</summary>
        protected static Login OpenLogin()
        {
            StartApp();
            On(() => { var intro = (CarouselPage)Application.Current.MainPage; intro.CurrentPage = intro.Children.Last(); });
            var login = WaitPage<Login>();
            Until(() => Application.Current.Resources.Count > 0, "the school's theme");
            return login;
        }

        protected static void SignIn(Login login, string user, string password)
        {
            On(() =>
            {
                login.FindByName<Entry>("txtUsuario").Text = user;
                login.FindByName<Entry>("txtSenha").Text = password;
                Click(login.FindByName<Button>("btnEntrar"));
            });
        }

        /// <summary>Signs in from a fresh install and waits for the home timeline.</summary>
        protected static Dashboard SignedIn(string user = "maria", string password = "maria123")
        {
            SignIn(OpenLogin(), user, password);
            var dashboard = WaitPage<Dashboard>();
            Until(() => Timeline(dashboard).Count > 1, "the home timeline");
            return dashboard;
        }

        /// <summary>The cards of the home timeline, after the divider line.</summary>
        protected static IList<View> Timeline(Dashboard dashboard) =>
            On(() => dashboard.FindByName<StackLayout>("stkComunicados").Children.ToList());

        protected static void Click(Button button) => ((IButtonController)button).SendClicked();

        protected static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        protected static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var below in Descendants(child))
                    yield return below;
            }
        }

        /// <summary>Every text the element shows, in order.</summary>
        protected static List<string> Texts(Element element) => On(() =>
            Descendants(element).Select(e => e is Label l ? l.Text : e is Button b ? b.Text : null)
                .Where(t => !string.IsNullOrEmpty(t)).ToList());

        /// <summary>The message of the dialog on screen, from the app's dialogs or a page alert.</summary>
        protected static string Alert => On(() =>
            ((UserDialogsImplementation)UserDialogs.Instance).CurrentAlert?.Message);

        protected static bool PageAlerted(string message) => HeadlessPlatform.Alerts.Any(a => a.Message == message);
    }
}
