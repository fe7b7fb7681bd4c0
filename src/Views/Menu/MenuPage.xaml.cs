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
        APIAluno _apiAluno;

        Xamarin.Forms.ListView listView;
        public ListView ListViewAcessos { get { return listView; } }

        /// <summary>
        /// The list view is built here but only added to stkListMenu once the student's accesses
        /// arrive.
        /// </summary>
        public MenuPage()
        {
            _apiAluno = new APIAluno();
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
            imgSair.Source = "sair" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";
            // Throws if logotipoEscola is not an absolute URI, because the logo is loaded straight
            // from that address.
            imgColegio.Source = new Uri(Login.UsuarioLocal.logotipoEscola);

            TapGestureRecognizer tapSair = new TapGestureRecognizer();
            tapSair.NumberOfTapsRequired = 1;
            tapSair.Tapped += (sender, e) => {
                PopupNavigation.Instance.PushAsync(new Popup.DialogSair(), true);
            };

            stkSair.GestureRecognizers.Add(tapSair);


            // On iOS the header is pushed down 28 units; other platforms get no top padding.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkCabecalho.Padding = new Thickness(0, 0, 0, 0);
                    break;
                case Device.iOS:
                    int topPadding = 28;
                    stkCabecalho.Padding = new Thickness(0, topPadding, 0, 0);
                    break;
                default:
                    int topPadding2 = 0;
                    stkCabecalho.Padding = new Thickness(0, topPadding2, 0, 0);
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CarregarCSS();
        }

        /// <summary>
        /// Polls once a second until the style resources exist, since the styles read below come
        /// from the school's resources. It runs again on every OnAppearing, which reloads the menu
        /// each time.
        /// </summary>
        public async void CarregarCSS()
        {
            if (Application.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);
                CarregarCSS();
            }
            else
            {
                BuscarAcessosAluno();

                if (Application.Current.Resources.Count > 0)
                {
                    lblSair.Style = (Style)Application.Current.Resources["labelStyle"];
                    stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                    listView.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                }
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

        /// <summary>
        /// Polls once a second until a student is selected, then asks the API for that student's
        /// accesses.
        /// </summary>
        public async void BuscarAcessosAluno()
        {
            if (Dashboard.AlunoSelecionado == null)
            {
                await Task.Delay(1000);
                BuscarAcessosAluno();
            }
            else
            {
                try
                {
                    // When AlunoChanged is set, the current menu is kept and no request is made.
                    if (!Dashboard.AlunoChanged)
                    {
                        // The menu is emptied before the request, so any exception caught below
                        // leaves it blank.
                        stkListMenu.Children.Clear();
                        List<MenuPageItem> masterPageItems = new List<MenuPageItem>();
                        List<AcessoModel> judi = await _apiAluno.AlunoAcessos(Login.UsuarioLocal.token, Dashboard.AlunoSelecionado.codigo);
                        // The outer index is a display slot and the inner loop looks for the one
                        // access code that belongs to it. The menu order is therefore fixed
                        // whatever order the API returns: AUL, FLT, OCO, NOP, BOL, COM, FIN, ESC,
                        // CAV. Slot 6 has no code. Every slot up to CAV's (9) is visited, however
                        // few accesses the API returns.
                        for (int index = 0; index <= 9; index++)
                        {
                            foreach (var boo in judi)
                            {
                                // The access code is used as id, label and icon key, so
                                // CellMenuOpcao has to map codes to text and images.
                                MenuPageItem menuPageItem = new MenuPageItem()
                                {
                                    Id = boo.acesso,
                                    Descricao = boo.acesso,
                                    Icon = boo.acesso
                                };

                                if (index == 0)
                                {
                                    // An access is only shown when its permission flag is true. An
                                    // access code listed twice is added twice.
                                    if (boo.acesso == Enums.Menu.AUL.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (4 == index)
                                {
                                    if (boo.acesso == Enums.Menu.BOL.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (5 == index)
                                {
                                    if (boo.acesso == Enums.Menu.COM.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (7 == index)
                                {
                                    if (boo.acesso == Enums.Menu.FIN.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                        // This flag is only ever set to true here, so it stays set
                                        // when switching to a student without this access.
                                        Login.UsuarioLocal.menuFinanceiro = true;
                                    }
                                }
                                if (1 == index)
                                {
                                    if (boo.acesso == Enums.Menu.FLT.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (3 == index)
                                {
                                    if (boo.acesso == Enums.Menu.NOP.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (2 == index)
                                {
                                    if (boo.acesso == Enums.Menu.OCO.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                                if (8 == index)
                                {
                                    if (boo.acesso == Enums.Menu.ESC.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                        // Like menuFinanceiro, this is set here but never cleared.
                                        Login.UsuarioLocal.menuTransito = true;
                                    }
                                }
                                if (9 == index)
                                {
                                    if (boo.acesso == Enums.Menu.CAV.ToString() && boo.permissao)
                                    {
                                        masterPageItems.Add(menuPageItem);
                                    }
                                }
                            }
                        }

                        listView.ItemsSource = masterPageItems;
                        // Safe to add again on reload because the children were cleared above.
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
