/*
 * Builds the split-view shell shown after login, with a menu page as the master pane and, as the
 * detail pane, a navigation stack chosen by a string key. The constructor stores the instance in a
 * static field, so the static ShowMaster can reopen the menu from other pages. ShowMaster first
 * reloads the menu's entries when Dashboard flags a changed student. Picking a menu entry either
 * pushes a modal page or, for "FIN", replaces the application's main page with a new shell. After
 * that, the selection is cleared and the menu is closed.
 */
using System;

using Xamarin.Forms;

namespace JaldeRia.Views.Menu
{
    /// <summary>
    /// Classe responsável pelo padrão de navegação que pode ser apresentado na
    /// tela do usuário logo após o seu processo de autenticação.
    /// </summary>
    public partial class MasterPage : MasterDetailPage
    { 
        /// <summary>
        /// Holds the most recently constructed instance. Each new shell overwrites it, so
        /// ShowMaster acts on the latest one.
        /// </summary>
        private static MasterPage _MainPage { get; set; }
        MenuPage _menuPage = new MenuPage();

        public MasterPage(string pagina)
        {
            InitializeComponent();

            _MainPage = this;

            // A master page without a title is refused, so the title goes first.
            _menuPage.Title = "Menu";
            Master = _menuPage;

            _menuPage.ListViewAcessos.ItemSelected += OnItemSelected;

            MasterBehavior = MasterBehavior.SplitOnLandscape;

            NavigationPage.SetHasNavigationBar(this, false);

            try
            {
                // A key with no matching case leaves Detail as InitializeComponent left it.
                switch (pagina)
                {
                    case "Dashboard":
                        Detail = new NavigationPage(new Dashboard());
                        break;
                    case "Financeiro":
                        Detail = new NavigationPage(new Financeiro());
                        break;
                    case "EstouChegando":
                        Detail = new NavigationPage(new EstouChegando(false));
                        break;
                    case "CanalComunicacao":
                        Detail = new NavigationPage(new Chat.CanalComunicacao());
                        break;
                    case "Pedagogico":
                        Detail = new NavigationPage(new Pedagogico());
                        break;
                    default:
                        break;
                }
                _MainPage.MasterBehavior = MasterBehavior.SplitOnLandscape;
            }
            catch (Exception)
            {
            }
        }

        public static void ShowMaster()
        {
            if (_MainPage != null)
            {
                // The flag is reset before reloading, so one change to the selected student
                // triggers only one reload.
                if (Dashboard.AlunoChanged)
                {
                    Dashboard.AlunoChanged = false;
                    _MainPage._menuPage.BuscarAcessosAluno();
                }
                _MainPage.IsPresented = true;
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Menu.MenuPageItem;
            if (item != null)
            {
                if (item.Id == "COM")
                {
                    Navigation.PushModalAsync(new Comunicados(), false);
                }
                if (item.Id == "AUL")
                {
                    Navigation.PushModalAsync(new Aulas(), false);
                }
                if (item.Id == "BOL")
                {
                    Navigation.PushModalAsync(new Boletim(), false);
                }
                if (item.Id == "NOP")
                {
                    Navigation.PushModalAsync(new Notas(), false);
                }
                if (item.Id == "FIN")
                {
                    // This replaces the application root instead of pushing a page, which discards
                    // this shell and repoints the static field to the new one.
                    Xamarin.Forms.Application.Current.MainPage = new MasterPage("Financeiro");
                }
                if (item.Id == "ESC")
                {
                    Navigation.PushModalAsync(new EstouChegando(true), false);
                }
                if (item.Id == "CAV")
                {
                    Navigation.PushModalAsync(new CarteiraVirtual(Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.codigo), false);
                }
                // Clearing the selection lets the same entry be tapped again, because ItemSelected
                // fires only when the selection changes.
                _menuPage.ListViewAcessos.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
