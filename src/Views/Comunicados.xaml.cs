/*
 * Shows a student's absences, notices and occurrences as three tabs, all backed by the shared
 * App.Locator.Comunicados view model. Building the page clears the three lists on the view model.
 * It also wires each tab button to restyle the buttons, call a Buscar method on the view model and
 * then a Carregar method here. Each Carregar method polls once a second until its list on the view
 * model is non-null, then puts a new ListView bound to that list into stkComunicados and opens a
 * detail page when a row is tapped. OnAppearing reloads the tab whose button carries the selected
 * style, so button styles also record which tab is active.
 */
using GalaSoft.MvvmLight.Command;
using JaldeRia.ViewsModel;
using JaldeRia.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldeRia.Views
{
    public partial class Comunicados : ContentPage
    {
        /// <summary>
        /// Replaced by a new ListView in each Carregar method; the instance built in the
        /// constructors is never added to stkComunicados here.
        /// </summary>
        ListView lstComunicados;
        System.Globalization.CultureInfo _culture;
        StackLayout _stkListaCom;

        public Comunicados()
        {
            lstComunicados = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.CellFaltas)),
                RowHeight = 60
            };
            _culture = new System.Globalization.CultureInfo("pt-BR");

            _stkListaCom = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            InitializeComponent();
            InitializePage();
        }

        /// <summary>
        /// Opens the page on a given tab and date. Only _opcao "falta" changes anything: it selects
        /// the absences tab and lists only absences whose dataDateTime equals _data. Any other
        /// value leaves the tabs as InitializePage set them.
        /// </summary>
        public Comunicados(DateTime _data, string _opcao)
        {
            lstComunicados = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.CellFaltas)),
                RowHeight = 60
            };

            _culture = new System.Globalization.CultureInfo("pt-BR");
            _stkListaCom = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            InitializeComponent();
            InitializePage();

            if (_opcao == "falta")
            {
                // The fetch starts first, and CarregarFaltas then polls until Faltas is non-null
                // again after InitializePage nulled it.
                App.Locator.Comunicados.BuscarFaltas();
                btnFaltas.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                btnComunicados.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnOcorrencias.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                CarregarFaltas(_data);
            }
        }

        void InitializePage()
        {
            BindingContext = App.Locator.Comunicados;
            NavigationPage.SetHasNavigationBar(this, false);

            // Nulling the lists makes every Carregar method wait for a new fetch rather than show
            // data left on the shared view model by an earlier visit.
            App.Locator.Comunicados.ListaComunicados = null;
            App.Locator.Comunicados.Faltas = null;
            App.Locator.Comunicados.Ocorrencias = null;

            // Top padding for the header is 10 on iOS and 0 on Android and every other platform.
            int _statusbar;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    _statusbar = 0;
                    break;
                case Device.iOS:
                    _statusbar = 10;
                    break;
                default:
                    _statusbar = 0;
                    break;
            }
            stkCabecalho.Padding = new Thickness(0, _statusbar, 0, 0);
            // Dashboard.AlunoSelecionado must already be set before this page is built, since its
            // nome and foto are read here.
            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            ///////////////Calendario

            calendarDatas.TitleLabelFormat = "MMMM yyyy";

            // The branch below reads LoginStatus.ErroConexao after this call. CarregarCSS runs
            // only when that flag is not true, so with no connection the header, calendar colours
            // and tab button styles keep their defaults.
            DependencyService.Get<JaldeRia.Interfaces.IConnection>().ValidarInternet();

            if (LoginStatus.ErroConexao == true)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                CarregarCSS();
            }

            // Each tab handler follows the same order: mark its own button selected and the other
            // two unselected, start the fetch, then load the list, which waits for the fetch to
            // fill the view model.
            btnFaltas.Clicked += delegate
            {
                btnFaltas.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                btnComunicados.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnOcorrencias.Style = (Style)Application.Current.Resources["btnCOMStyle"];

                App.Locator.Comunicados.BuscarFaltas();

                // A null date means no filter, so every absence is listed.
                CarregarFaltas(null);
            };

            btnOcorrencias.Clicked += delegate
            {
                btnFaltas.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnComunicados.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnOcorrencias.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                App.Locator.Comunicados.BuscarOcorrencias();

                CarregarOcorrencias();
            };

            btnComunicados.Clicked += delegate
            {
                btnFaltas.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                btnComunicados.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
                btnOcorrencias.Style = (Style)Application.Current.Resources["btnCOMStyle"];
                App.Locator.Comunicados.BuscarComunicados();

                CarregarComunicados();
            };

        }

        void Voltar_Clicked(object sender, EventArgs e)
        {
            // Resets Dashboard.VoltarClicked, then pops this modal page without animation.
            Dashboard.VoltarClicked = false;
            Navigation.PopModalAsync(false);
        }

        void Calendario_Clicked(object sender, EventArgs e)
        {
            // Hiding the calendar also clears its selected date; showing it asks the calendar to
            // redraw its special dates.
            if (stkCalendario.IsVisible)
            {
                stkCalendario.IsVisible = false;
                calendarDatas.SelectedDate = null;
            }
            else
            {
                stkCalendario.IsVisible = true;
                calendarDatas.RaiseSpecialDatesChanged();
            }
        }

        public void CarregarCSS()
        {
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            lblAluno.Style = (Style)Application.Current.Resources["labelStyle"];

            // Icons are chosen per school by suffix: with estiloCSSEscola "2" the back button
            // loads "voltar2.png" and the calendar button loads "calendario2.png".
            btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola + ".png";
            btnCalendario.Image = "calendario" + Login.UsuarioLocal.estiloCSSEscola + ".png";

            // Colour resources hold hex strings, so each one goes through ToString and
            // Color.FromHex.
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

            //CalendarView
            calendarDatas.TitleLeftArrowTextColor = Color.FromHex(Application.Current.Resources["calendariodirecaoStyle"].ToString());
            calendarDatas.TitleRightArrowTextColor = Color.FromHex(Application.Current.Resources["calendariodirecaoStyle"].ToString());
            calendarDatas.TitleLabelTextColor = Color.FromHex(Application.Current.Resources["calendariodescricaoStyle"].ToString());
            calendarDatas.DatesTextColor = Color.FromHex(Application.Current.Resources["calendariodescricaoStyle"].ToString());
            //CalendarView

            lstComunicados.BackgroundColor = Color.Transparent;

            // Notices become the selected tab once styling runs.
            btnFaltas.Style = (Style)Application.Current.Resources["btnCOMStyle"];
            btnComunicados.Style = (Style)Application.Current.Resources["btnCOMselectedStyle"];
            btnOcorrencias.Style = (Style)Application.Current.Resources["btnCOMStyle"];

            // Android gets 30-unit header buttons and a 60-unit calendar menu area, while iOS uses
            // 20 for all of them; other platforms keep their layout sizes.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkMenu.HeightRequest = 30;
                    stkMenu.WidthRequest = 30;
                    stkCalendarioMenu.HeightRequest = 60;
                    stkCalendarioMenu.WidthRequest = 60;

                    btnCabecalho.HeightRequest = 30;
                    btnCabecalho.WidthRequest = 30;

                    btnCalendario.HeightRequest = 30;
                    btnCalendario.WidthRequest = 30;
                    break;
                case Device.iOS:
                    stkMenu.HeightRequest = 20;
                    stkMenu.WidthRequest = 20;
                    stkCalendarioMenu.HeightRequest = 20;
                    stkCalendarioMenu.WidthRequest = 20;

                    btnCabecalho.HeightRequest = 20;
                    btnCabecalho.WidthRequest = 20;

                    btnCalendario.HeightRequest = 20;
                    btnCalendario.WidthRequest = 20;
                    break;
                default:
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A fetch starts only when all three lists are null or empty, and then only for
            // notices. An empty list counts the same as null here.
            if (App.Locator.Comunicados.ListaComunicados == null || App.Locator.Comunicados.ListaComunicados.Count() == 0)
            {
                if (App.Locator.Comunicados.Faltas == null || App.Locator.Comunicados.Faltas.Count() == 0)
                {
                    if (App.Locator.Comunicados.Ocorrencias == null || App.Locator.Comunicados.Ocorrencias.Count() == 0)
                    {
                        App.Locator.Comunicados.BuscarComunicados();
                    }
                }
            }
            // Styles are compared by reference to the resource object, so a button matches only if
            // its Style was set from that same resource entry. If no button matches, nothing is
            // loaded.
            if (btnFaltas.Style == (Style)Application.Current.Resources["btnCOMselectedStyle"])
            {
                CarregarFaltas(null);
            }
            else if (btnComunicados.Style == (Style)Application.Current.Resources["btnCOMselectedStyle"])
            {
                CarregarComunicados();
            }
            else if (btnOcorrencias.Style == (Style)Application.Current.Resources["btnCOMselectedStyle"])
            {
                CarregarOcorrencias();
            }
        }

        public async void CarregarOcorrencias()
        {
            // While Ocorrencias is null, the method calls itself again every second with no limit,
            // and each retry runs as its own async void call.
            if (App.Locator.Comunicados.Ocorrencias == null)
            {
                await Task.Delay(1000);
                CarregarOcorrencias();
            }
            else
            {
                // Building a new ListView on every load means the ItemTapped handler added below
                // is the only handler on it; reusing one list would add one more handler per load.
                lstComunicados = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.CellOcorrencias)),
                    RowHeight = 90
                };
                lstComunicados.ItemsSource = null;
                stkComunicados.Children.Clear();
                // The path resolves against the page's BindingContext, the view model, which the
                // list inherits once it is added to stkComunicados.
                lstComunicados.SetBinding(ListView.ItemsSourceProperty, "Ocorrencias");
                stkComunicados.Children.Add(lstComunicados);
                lstComunicados.ItemTapped += (senderlst, args) =>
                {
                    var item = args.Item as JaldeRia.Models.OcorrenciasModel;
                    // Opens the detail page for the tapped row's url, labelled "Ocorrência".
                    Navigation.PushModalAsync(new ComunicadosDetalhes(item.url, "Ocorrência"), false);
                    // Clears the highlight left by the tap.
                    lstComunicados.SelectedItem = null;
                };
                // Closes any loading indicator shown through Acr.UserDialogs.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        public async void CarregarComunicados()
        {
            // Polls the view model's Comunicados property, the same one bound below, with the same
            // once-a-second retry as CarregarOcorrencias.
            if (App.Locator.Comunicados.Comunicados == null)
            {
                await Task.Delay(1000);
                CarregarComunicados();
            }
            else
            {
                lstComunicados = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.CellComunicados)),
                    RowHeight = 90
                };
                lstComunicados.ItemsSource = null;
                stkComunicados.Children.Clear();
                lstComunicados.SetBinding(ListView.ItemsSourceProperty, "Comunicados");
                stkComunicados.Children.Add(lstComunicados);
                lstComunicados.ItemTapped += (senderlst, args) =>
                {
                    var item = args.Item as JaldeRia.Models.ComunicadosModel;
                    // Same as the occurrence list, but labelled "Comunicado".
                    Navigation.PushModalAsync(new ComunicadosDetalhes(item.url, "Comunicado"), false);
                    lstComunicados.SelectedItem = null;
                };
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        public async void CarregarFaltas(DateTime? _data)
        {
            if (App.Locator.Comunicados.Faltas == null)
            {
                await Task.Delay(1000);
                CarregarFaltas(_data);
            }
            else
            {
                lstComunicados = new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.CellFaltas)),
                    RowHeight = 60
                };
                lstComunicados.ItemsSource = null;

                // A date filter overwrites Faltas on the shared view model with the matching rows.
                // Later loads without a date therefore see only those rows until the next
                // BuscarFaltas. The match is exact DateTime equality with the time part included,
                // so a row at 08:00 does not match the same day at midnight.
                if (_data != null)
                {
                    App.Locator.Comunicados.Faltas = App.Locator.Comunicados.Faltas.Where(f => f.dataDateTime == _data).ToList();
                }

                // When no absences remain after filtering, the method shows an alert and returns
                // before stkComunicados is cleared, so whichever list was shown before stays on
                // screen.
                if (App.Locator.Comunicados.Faltas.Count() == 0)
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Faltas", "Nenhuma falta encontrada.", "OK");
                    return;
                }

                stkComunicados.Children.Clear();
                lstComunicados.SetBinding(ListView.ItemsSourceProperty, "Faltas");
                stkComunicados.Children.Add(lstComunicados);
                lstComunicados.ItemTapped += (senderlst, args) =>
                {
                    var item = args.Item as JaldeRia.Models.FaltasModel;
                    // Absences open AulasDetalhes instead, titled "Falta - " plus item.disciplina
                    // and passed the row's tarefa, conteudo and dataDateTime.
                    Navigation.PushModalAsync(new AulasDetalhes("Falta - " + item.disciplina, item.tarefa, item.conteudo, item.dataDateTime), false);
                    lstComunicados.SelectedItem = null;
                };
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

    }
}
