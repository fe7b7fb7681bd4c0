/*
 * Builds the app's side menu: a header with the school logo and an exit area, and a list of
 * entries taken from the accesses the API grants to the selected student. Each time the page
 * appears, CarregarCSS waits until the application resources are loaded. It then starts
 * BuscarAcessosAluno without awaiting it and applies colors and styles from those resources.
 * BuscarAcessosAluno waits for Dashboard.AlunoSelecionado and fetches the accesses with the
 * logged-in user's token. It then fills the single list view kept in a field and re-adds it to the
 * menu stack on every rebuild. Tapping the exit area opens the DialogSair popup.
 */
using JaldeRia.API;
using JaldeRia.Elements;
using JaldeRia.Enums;
using JaldeRia.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Client that BuscarAcessosAluno uses to fetch the selected student's accesses; one
        /// instance lives as long as the page.
        /// </summary>
        APIAluno _apiAluno;

        Xamarin.Forms.ListView listView;
        /// <summary>
        /// Exposes the same list view instance that BuscarAcessosAluno refills and re-adds, so
        /// holders of it see each rebuilt item list.
        /// </summary>
        public ListView ListViewAcessos { get { return listView; } }

        public MenuPage()
        {
            _apiAluno = new APIAluno();
            // Created before InitializeComponent but not added to the layout here; it only enters
            // the visual tree when BuscarAcessosAluno adds it to stkListMenu. Each row is a
            // CellMenuOpcao with a fixed height of 50 and no separators.
            listView = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(CellMenuOpcao)),
                RowHeight = 50
            };

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The exit icon file depends on the school's style value: a value whose ToString is
            // "2" gives "sair2.png". Login.UsuarioLocal must already be set, or this line throws.
            imgSair.Source = "sair" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";
            // The Uri constructor needs an absolute address, so a null or relative logo string
            // throws and stops page construction.
            imgColegio.Source = new Uri(Login.UsuarioLocal.logotipoEscola);

            TapGestureRecognizer tapSair = new TapGestureRecognizer();
            tapSair.NumberOfTapsRequired = 1;
            // The push is not awaited, so the tap handler returns at once, and each tap opens a
            // new DialogSair instance.
            tapSair.Tapped += (sender, e) => {
                PopupNavigation.Instance.PushAsync(new Popup.DialogSair(), true);
            };

            stkSair.GestureRecognizers.Add(tapSair);


            // Only iOS gets a top padding of 28 on the header; Android and any other platform get
            // none.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkCabecalho.Padding = new Thickness(0, 0, 0, 0);
                    break;
                case Device.iOS:
                    stkCabecalho.Padding = new Thickness(0, 28, 0, 0);
                    break;
                default:
                    stkCabecalho.Padding = new Thickness(0, 0, 0, 0);
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so styles are reapplied and the access list is fetched
            // again each time the menu is shown.
            CarregarCSS();
        }

        public async void CarregarCSS()
        {
            // Polls once per second, with no retry limit, until the application resources hold at
            // least one entry; each retry is a fresh call that nothing awaits.
            if (Application.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);
                CarregarCSS();
            }
            else
            {
                // Not awaited, so the styling below runs while the accesses are still being
                // fetched.
                BuscarAcessosAluno();

                if (Application.Current.Resources.Count > 0)
                {
                    lblSair.Style = (Style)Application.Current.Resources["labelStyle"];
                    // The resource value is turned into text and parsed as a hex color, so it must
                    // hold a hex color string.
                    stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                    listView.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                }
                // Both listed platforms get a 20x20 exit icon; any other platform keeps the size
                // set in the XAML.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        imgSair.HeightRequest = 20;
                        imgSair.WidthRequest = 20;
                        break;
                    case Device.iOS:
                        imgSair.HeightRequest = 20;
                        imgSair.WidthRequest = 20;
                        break;
                }
            }
        }

        public async void BuscarAcessosAluno()
        {
            // Same polling as CarregarCSS: retries every second until the dashboard has a selected
            // student.
            if (Dashboard.AlunoSelecionado == null)
            {
                await Task.Delay(1000);
                BuscarAcessosAluno();
            }
            else
            {
                try
                {
                    // The list is rebuilt only while Dashboard.AlunoChanged is false; otherwise
                    // the current menu is left as it is.
                    if (!Dashboard.AlunoChanged)
                    {
                        // Cleared before the await, so if the API call throws, the catch below
                        // swallows the error and the menu area stays empty.
                        stkListMenu.Children.Clear();
                        List<MenuPageItem> masterPageItems = new List<MenuPageItem>();
                        List<AcessoModel> acessos = await _apiAluno.AlunoAcessos(Login.UsuarioLocal.token, Dashboard.AlunoSelecionado.codigo);
                        // The outer index is a display slot and the inner loop looks for the one
                        // access code that belongs to it. The menu order is therefore fixed
                        // whatever order the API returns: AUL, FLT, OCO, NOP, BOL, COM, FIN, ESC,
                        // CAV. MSG's slot has no code. Every slot up to CAV's is visited, however
                        // few accesses the API returns.
                        for (int index = 0; index <= (int)Enums.Menu.CAV; index++)
                        {
                            foreach (var item in acessos)
                            {
                                // Id, Descricao and Icon all carry the raw access code, and
                                // TargetType is left null. An item is built for every access on
                                // every slot pass, but it is kept only when it matches the slot.
                                MenuPageItem menuPageItem = new MenuPageItem()
                                {
                                    Id = item.acesso,
                                    Descricao = item.acesso,
                                    Icon = item.acesso
                                };

                                // Example: accesses [COM granted, AUL granted, FIN denied] produce
                                // AUL then COM, and menuFinanceiro is not touched. An access the
                                // API lists twice with permission is added twice.
                                if (index == (int)Enums.Menu.AUL)
                                {
                                    if (item.acesso == Enums.Menu.AUL.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.BOL)
                                {
                                    if (item.acesso == Enums.Menu.BOL.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.COM)
                                {
                                    if (item.acesso == Enums.Menu.COM.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.FIN)
                                {
                                    if (item.acesso == Enums.Menu.FIN.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                        // Only ever set to true here, never back to false, so a
                                        // true value from an earlier rebuild survives a later one
                                        // without FIN.
                                        Login.UsuarioLocal.menuFinanceiro = true;
                                    }
                                }
                                if (index == (int)Enums.Menu.FLT)
                                {
                                    if (item.acesso == Enums.Menu.FLT.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.NOP)
                                {
                                    if (item.acesso == Enums.Menu.NOP.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.OCO)
                                {
                                    if (item.acesso == Enums.Menu.OCO.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (index == (int)Enums.Menu.ESC)
                                {
                                    if (item.acesso == Enums.Menu.ESC.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                        // Same one-way flag as menuFinanceiro, raised by a granted
                                        // ESC access.
                                        Login.UsuarioLocal.menuTransito = true;
                                    }
                                }
                                if (index == (int)Enums.Menu.CAV)
                                {
                                    if (item.acesso == Enums.Menu.CAV.ToString() && item.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                            }
                        }

                        // Assigns a fresh list on each rebuild instead of changing the old one,
                        // then puts the one list view back into the cleared stack.
                        listView.ItemsSource = masterPageItems;
                        stkListMenu.Children.Add(listView);
                    }
                }
                catch
                {

                }
            }
        }
    }
}
