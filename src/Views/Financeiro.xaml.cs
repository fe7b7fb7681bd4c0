/*
 * Shows a student's payment slips in a Xamarin.Forms page, filtered as open, due or paid, with a
 * carousel for switching students. On appearing it shows a loading indicator and checks
 * connectivity, then CarregarCSS, ValidarCarousel and FiltrarBoleto each wait in one-second steps
 * until the data they need is non-null. Only then do they style the controls from
 * Application.Current.Resources, build the student carousel and bind the open-slips list. Each
 * filter button swaps a freshly built ListView into stkBoletos. The list binds by property name to
 * App.Locator.Financeiro, and the page shares static state with Dashboard through
 * AlunoSelecionado, VoltarClicked and AlunoChanged.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using JaldeRia.Elements;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using JaldeRia.Interfaces;

namespace JaldeRia.Views
{
    public partial class Financeiro : ContentPage
    {
        /// <summary>
        /// Holds whichever list was built last. The tap handlers read this field when a tap
        /// happens, not when they were attached, so clearing SelectedItem acts on the list
        /// currently on screen.
        /// </summary>
        ListView lstBoletos;
        CancellationTokenSource cTokenSource = new CancellationTokenSource();

        public Financeiro()
        {
            // Starting list, which reads no resources and is not added to stkBoletos here.
            // FiltrarBoleto or a filter button replaces it before anything is shown.
            lstBoletos = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(CellFinanceiro)),
                RowHeight = 80
            };

            // Each image name gets the logged-in user's estiloCSSEscola appended, so
            // Login.UsuarioLocal must be set before this page is constructed.
            MenuInferior.menuImage = new MenuInferiorItem("pedagogico" + Login.UsuarioLocal.estiloCSSEscola, "financeiro" + Login.UsuarioLocal.estiloCSSEscola, "home" + Login.UsuarioLocal.estiloCSSEscola, "mensagem" + Login.UsuarioLocal.estiloCSSEscola, "transito" + Login.UsuarioLocal.estiloCSSEscola, 1);

            InitializeComponent();

            // The string paths used with SetBinding below ("BoletosEmAberto", "BoletosAVencer",
            // "BoletosPagos") resolve against this object. Each new ListView inherits it when it
            // is added to stkBoletos.
            BindingContext = App.Locator.Financeiro;

            NavigationPage.SetHasNavigationBar(this, false);

            int pad;
            // The header gets a top padding of 10 on iOS and 0 on every other platform.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    pad = 10;
                    break;

                default:
                    pad = 0;
                    break;
            }

            stkCabecalho.Padding = new Thickness(0, pad, 0, 0);

            // Each filter handler follows the same steps. It gives only the chosen button
            // btnCOMselectedStyle, builds a new list, empties stkBoletos and binds the list to the
            // matching view-model property. It then adds the list and, for the open and due
            // filters, attaches the copy-on-tap handler.
            btnEmAberto.Clicked += (sender, e) =>
            {
                btnPagos.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnAVencer.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnEmAberto.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];

                lstBoletos = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(typeof(CellFinanceiro)),
                    RowHeight = 80
                };

                lstBoletos.ItemsSource = null;
                stkBoletos.Children.Clear();

                lstBoletos.SetBinding(ListView.ItemsSourceProperty, "BoletosEmAberto");
                stkBoletos.Children.Add(lstBoletos);

                // Asks whether to copy the slip's linhaDigitavel, showing valor and vencimento,
                // and on "Sim" copies it through the platform IClipBoard service. Clearing
                // SelectedItem afterwards removes the row highlight whatever the answer.
                lstBoletos.ItemTapped += async (senderlst, args) =>
                {
                    FinanceiroModel boletoselecionado = args.Item as FinanceiroModel;

                    if (await DisplayAlert("Copiar linha digitável?", "Valor: R$ " + boletoselecionado.valor + "\r\nVencimento " + boletoselecionado.vencimento, "Sim", "Não"))
                    {
                        DependencyService.Get<IClipBoard>().Copiar(boletoselecionado.linhaDigitavel);
                    }

                    lstBoletos.SelectedItem = null;
                };
            };

            btnAVencer.Clicked += (sender, e) =>
            {
                btnPagos.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnAVencer.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                btnEmAberto.Style = (Style)Application.Current.Resources["btnCOMStyle"];

                lstBoletos = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(typeof(CellFinanceiro)),
                    RowHeight = 80
                };
                lstBoletos.ItemsSource = null;
                stkBoletos.Children.Clear();

                lstBoletos.SetBinding(ListView.ItemsSourceProperty, "BoletosAVencer");
                stkBoletos.Children.Add(lstBoletos);

                lstBoletos.ItemTapped += async (senderlst, args) =>
                {
                    FinanceiroModel boletoselecionado = args.Item as FinanceiroModel;

                    if (await DisplayAlert("Copiar linha digitável?", "Valor: R$ " + boletoselecionado.valor + "\r\nVencimento " + boletoselecionado.vencimento, "Sim", "Não"))
                    {
                        DependencyService.Get<IClipBoard>().Copiar(boletoselecionado.linhaDigitavel);
                    }

                    lstBoletos.SelectedItem = null;
                };
            };

            // Unlike the other two filters, the paid list gets no ItemTapped handler, so tapping a
            // paid slip offers no copy.
            btnPagos.Clicked += (sender, e) =>
            {
                btnPagos.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                btnAVencer.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnEmAberto.Style = (Style)Application.Current.Resources["btnCOMStyle"];

                lstBoletos = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(typeof(CellFinanceiro)),
                    RowHeight = 80
                };
                lstBoletos.ItemsSource = null;
                stkBoletos.Children.Clear();

                lstBoletos.SetBinding(ListView.ItemsSourceProperty, "BoletosPagos");
                stkBoletos.Children.Add(lstBoletos);
            };
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            // Opens the side pane of the static Menu.MasterPage.
            Menu.MasterPage.ShowMaster();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This indicator is hidden only on the connection-error path below or once
            // FiltrarBoleto has built its list.
            UserDialogs.Instance.ShowLoading("");

            // On a normal arrival the first student in the dashboard carousel becomes the
            // selection. If VoltarClicked is set, the current student is kept and the flag is
            // reset, so it affects only one appearance. The flag is also reset when CarouselViews
            // is still null.
            if (App.Locator.Dashboard.CarouselViews != null && !Dashboard.VoltarClicked)
            {
                Dashboard.AlunoSelecionado = App.Locator.Dashboard.CarouselViews[0];
            }
            else
            {
                Dashboard.VoltarClicked = false;
            }

            // The outcome of the connectivity check is read from LoginStatus.ErroConexao right
            // after this call.
            DependencyService.Get<IConnection>().ValidarInternet();

            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                UserDialogs.Instance.HideLoading();
                return;
            }

            // An empty resource dictionary means the styles are not loaded yet, so a dashboard
            // fetch is started first. CarregarCSS runs in both branches and keeps retrying until
            // entries appear.
            if (Application.Current.Resources.Count == 0)
            {
                App.Locator.Dashboard.BuscarCSS();
                CarregarCSS();
            }
            else
            {
                CarregarCSS();
            }
        }

        /// <summary>
        /// Declared async void, so callers continue at its first await and nothing awaits the
        /// chain. It calls itself again after each one-second delay until the resource dictionary
        /// has entries.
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
                // The fetch is started here, and the two methods after it poll independently for
                // their data. If the data is not ready, both return at their first await, and the
                // styling below runs before the list or carousel exists.
                App.Locator.Financeiro.BuscarInfoFinanceiro();
                ValidarCarousel();
                FiltrarBoleto();

                stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
                lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];

                boxMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString());
                boxMenuInferior.Opacity = 0.33;
                stkMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());

                btnPagos.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnAVencer.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                // Marks "open" as the active filter, matching the BoletosEmAberto binding that
                // FiltrarBoleto sets up.
                btnEmAberto.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];

                stkBoletos.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

                // The menu icon is 30×30 on Android and 20×20 on iOS. Other platforms keep the
                // sizes from the XAML.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        stkMenu.HeightRequest = 30;
                        stkMenu.WidthRequest = 30;
                        btnCabecalho.HeightRequest = 30;
                        btnCabecalho.WidthRequest = 30;
                        break;

                    case Device.iOS:
                        stkMenu.HeightRequest = 20;
                        stkMenu.WidthRequest = 20;
                        btnCabecalho.HeightRequest = 20;
                        btnCabecalho.WidthRequest = 20;
                        break;
                }

                // The icon file name comes from the school style, for example a style value "2"
                // gives "menu2.png".
                btnCabecalho.Image = "menu" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";
                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            }
        }

        /// <summary>
        /// Waits in one-second steps until the view model's Boletos is non-null. It then shows the
        /// open slips as the default filter and hides the loading indicator raised by OnAppearing
        /// or by a student change.
        /// </summary>
        public async void FiltrarBoleto()
        {
            if(App.Locator.Financeiro.Boletos == null)
            {
                await Task.Delay(1000);
                FiltrarBoleto();
            }
            else
            {
                lstBoletos = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(typeof(CellFinanceiro)),
                    RowHeight = 80
                };
                lstBoletos.ItemsSource = null;
                stkBoletos.Children.Clear();

                lstBoletos.SetBinding(ListView.ItemsSourceProperty, "BoletosEmAberto");
                stkBoletos.Children.Add(lstBoletos);
                // Hiding here, after the list is attached, keeps the indicator up for the whole
                // wait.
                UserDialogs.Instance.HideLoading();

                lstBoletos.ItemTapped += async (senderlst, args) =>
                {
                    FinanceiroModel boletoselecionado = args.Item as FinanceiroModel;

                    if (await DisplayAlert("Copiar linha digitável?", "Valor: R$ " + boletoselecionado.valor + "\r\nVencimento " + boletoselecionado.vencimento, "Sim", "Não"))
                    {
                        DependencyService.Get<IClipBoard>().Copiar(boletoselecionado.linhaDigitavel);
                    }

                    lstBoletos.SelectedItem = null;
                };
            }
        }

        /// <summary>
        /// Waits in one-second steps for the dashboard's student list before building the carousel,
        /// because CarregarCarousel indexes into it.
        /// </summary>
        public async void ValidarCarousel()
        {
            if (App.Locator.Dashboard.CarouselViews == null)
            {
                await Task.Delay(1000);
                ValidarCarousel();
            }
            else
            {
                CarregarCarousel();
            }
        }

        public void CarregarCarousel()
        {
            // Clearing first keeps repeated appearances from stacking several carousels.
            stkCarousel.Children.Clear();

            DataTemplate itemTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid();
                grid.VerticalOptions = LayoutOptions.CenterAndExpand;
                grid.HorizontalOptions = LayoutOptions.CenterAndExpand;

                // One row with columns sized 1:3, so the photo gets a quarter of the width. At a
                // width of 400 that is 100 for the photo and 300 for the text.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

                StackLayout stk = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 10, 0)
                };
                ImageCircle imgFoto = new ImageCircle
                {
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit,
                    BorderThickness = 1,
                    BorderColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                imgFoto.SetBinding(ImageCircle.SourceProperty, "foto");
                stk.Children.Add(imgFoto);
                grid.Children.Add(stk, 0, 0);

                StackLayout stkCardText = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The code label is bound but hidden, so only the name is visible.
                Label lblCodigo = new Label
                {
                    IsVisible = false,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblCodigo.SetBinding(Label.TextProperty, "codigo");
                Label lblNome = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblNome.SetBinding(Label.TextProperty, "nome");
                stkCardText.Children.Add(lblCodigo);
                stkCardText.Children.Add(lblNome);
                grid.Children.Add(stkCardText, 1, 0);

                return grid;
            });

            //Carousel Buscar Alunos
            CarouselView carousel = new CarouselView()
            {
                ItemsSource = App.Locator.Dashboard.CarouselViews,
                ItemTemplate = itemTemplate
            };

            // Starts the carousel on the selected student by matching nome. The loop does not stop
            // at a match, so with duplicate names the last one wins: for names [A, B, A] with A
            // selected, Position ends at 2.
            if (Dashboard.AlunoSelecionado != null)
            {
                for (int i = 0; i <= App.Locator.Dashboard.CarouselViews.Count - 1; i++)
                {
                    if (App.Locator.Dashboard.CarouselViews[i].nome == Dashboard.AlunoSelecionado.nome)
                    {
                        carousel.Position = i;
                    }
                }
            }

            // Handles a change of student, compared by name, and does nothing when the same name
            // is chosen again. Dashboard.AlunoSelecionado must be non-null here, because its nome
            // is read without a check.
            carousel.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                AlunoModel aluno = e.SelectedItem as AlunoModel;

                if (Dashboard.AlunoSelecionado.nome != aluno.nome)
                {
                    // Reloads in order. It shows the indicator, stores the new student, drops the
                    // dashboard's cached ListaComunicados, flags AlunoChanged and starts a new
                    // fetch. It then empties the list area, resets the buttons to the open filter
                    // and lets FiltrarBoleto rebuild the list and hide the indicator.
                    UserDialogs.Instance.ShowLoading("");
                    Dashboard.AlunoSelecionado = aluno;
                    App.Locator.Dashboard.ListaComunicados = null;
                    Dashboard.AlunoChanged = true;
                    App.Locator.Financeiro.BuscarInfoFinanceiro();
                    stkBoletos.Children.Clear();
                    btnPagos.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                    btnAVencer.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                    btnEmAberto.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                    FiltrarBoleto();
                }
            };

            stkCarousel.Children.Add(carousel);
        }
    }
}
