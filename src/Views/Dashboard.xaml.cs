/*
 * Drives the home screen for the user in Login.UsuarioLocal. It applies the school's styles, shows
 * a carousel of students, and draws a timeline of cards for upcoming and overdue slips, absences,
 * virtual-room tasks, notices, incidents and lessons. A calendar marks each listed date with
 * coloured stripes. Data comes from the shared view model App.Locator.Dashboard: its Buscar calls
 * fill CarouselViews and ListaComunicados, and ValidarCarousel, ValidarTimeline and
 * CarregarCalendario poll those properties once a second. So every path that starts a fetch first
 * sets ListaComunicados to null. OnAppearing decides whether to reload, CarregarCSS waits for the
 * application resources before styling and fetching, and both CarregarTimeline and
 * CarregarCalendario rebuild the _specialDate list the calendar draws from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using JaldeRia.API;
using JaldeRia.Elements;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using XamForms.Controls;

namespace JaldeRia.Views
{
    public partial class Dashboard : ContentPage
    {
        /// <summary>
        /// Static, so the chosen student outlives this page instance. OnAppearing resets it to the
        /// first carousel entry unless VoltarClicked is set. The carousel's ItemSelected handler
        /// replaces it, and CarregarCarousel uses its nome to put the carousel back on the same
        /// student after a rebuild.
        /// </summary>
        public static AlunoModel AlunoSelecionado = null;
        /// <summary>
        /// Set to true by the carousel handler when the user switches students. This page never
        /// reads it back or resets it.
        /// </summary>
        public static bool AlunoChanged { get; set; }
        /// <summary>
        /// App id passed to OneSignal.Current.StartInit in the constructor. Every Dashboard
        /// instance starts the OneSignal SDK with this value.
        /// </summary>
        public static string appIDOneSignal = "YOUR_ONESIGNAL_APP_ID";
        /// <summary>
        /// Brazilian Portuguese culture, used only for the abbreviated month names in the timeline
        /// date labels, so month text follows pt-BR and not the device culture.
        /// </summary>
        readonly CultureInfo _culture = new CultureInfo("pt-BR");
        readonly APIOneSignal _apiOneSignal = new APIOneSignal();
        /// <summary>
        /// When true, the next OnAppearing keeps the current AlunoSelecionado instead of resetting
        /// it to the first carousel entry. OnAppearing sets it back to false, so it lasts for one
        /// appearance only.
        /// </summary>
        public static bool VoltarClicked = false;
        /// <summary>
        /// Checked by OnAppearing once styles are loaded: when true, the page shows the loading
        /// dialog and runs CarregarCSS again, which refetches and redraws. Nothing in this page
        /// sets it.
        /// </summary>
        public static bool MenuInferiorAtivo = false;
        /// <summary>
        /// Token passed to the Task.Factory.StartNew calls that show the loading dialog in
        /// OnAppearing. CarregarTimeline cancels it when a timeline is drawn, and nothing here
        /// creates a new source afterwards.
        /// </summary>
        CancellationTokenSource cTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Calendar markings shared by CarregarTimeline, CarregarCalendario and the date-click
        /// handler. Each of the two builders clears it and adds one SpecialDate per entry in
        /// ListaComunicados, so it reflects whichever of them ran last.
        /// </summary>
        List<SpecialDate> _specialDate = new List<SpecialDate>();

        /// <summary>
        /// Sets up the page in a fixed order: bottom-menu images, XAML controls, OneSignal,
        /// platform padding, the date-click handler, and finally the binding context. Data loading
        /// is left to OnAppearing.
        /// </summary>
        public Dashboard()
        {
            // Each bottom-menu image name gets the school's style suffix appended, so every school
            // can have its own icon set. It runs before InitializeComponent, so the menu items
            // built by the XAML can find menuImage already set.
            MenuInferior.menuImage = new MenuInferiorItem("pedagogico" + Login.UsuarioLocal.estiloCSSEscola, "financeiro" + Login.UsuarioLocal.estiloCSSEscola, "home" + Login.UsuarioLocal.estiloCSSEscola, "mensagem" + Login.UsuarioLocal.estiloCSSEscola, "transito" + Login.UsuarioLocal.estiloCSSEscola, 0);
            InitializeComponent();

            // Registers both notification callbacks before EndInit.
            // InFocusDisplaying(Notification) makes OneSignal show a system notification even
            // while the app is in the foreground.
            OneSignal.Current.StartInit(appIDOneSignal)
            .HandleNotificationReceived(HandleNotificationReceived)
            .HandleNotificationOpened(HandleNotificationOpened)
            .InFocusDisplaying(OSInFocusDisplayOption.Notification)
            .EndInit();

            // Asks OneSignal to call IdAvailable once the device has a player id. That callback
            // sends the tags and stores App.playID.
            OneSignal.Current.IdsAvailable(IdAvailable);

            // Hides the navigation bar; the page draws its own header in stkCabecalho.
            NavigationPage.SetHasNavigationBar(this, false);            

            /*Ajusta tamanho da statusbar*/
            int headeritens, calendarResize, calendarResizeHorizontal;

            // Platform-specific padding for the header and calendar area. On iOS the header gets
            // 13 units of top padding and the calendar area 3 units on top and 13 on the right.
            // Android, and any other platform through the default case, get no top padding and 10
            // units on the right.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    headeritens = 0;
                    calendarResize = 0;
                    calendarResizeHorizontal = 10;
                    break;

                case Device.iOS:
                    headeritens = 13;
                    calendarResize = 3;
                    calendarResizeHorizontal = 13;
                    break;
                default:
                    headeritens = 0;
                    calendarResize = 0;
                    calendarResizeHorizontal = 10;
                    break;
            }

            // The four Thickness values are left, top, right, bottom. With the iOS numbers,
            // stkCalendario becomes (0, 3, 13, 0).
            stkCabecalho.Padding = new Thickness(0, headeritens, 0, 0);
            stkCalendario.Padding = new Thickness(0, calendarResize, calendarResizeHorizontal, 0);
            stkLblCabecalho.Padding = new Thickness(0, calendarResize, 0, 0);
            stkMenu.Padding = new Thickness(10, calendarResize, 0, 0);
            /*Ajusta tamanho da statusbar*/

            /*Evento Calendario Clicked*/
            calendarDatas.DateClicked += (object sender, DateTimeEventArgs e) =>
            {
                // Clears the cards and nulls the list before fetching, so ValidarTimeline waits
                // for the chosen date's data.
                stkComunicados.Children.Clear();
                App.Locator.Dashboard.ListaComunicados = null;

                // The loading dialog stays up until CarregarTimeline hides it, after the new list
                // has arrived and been drawn.
                UserDialogs.Instance.ShowLoading("");
                // Only the date part is kept, because the calendar's SelectedDate can carry a time
                // component.
                DateTime dt = Convert.ToDateTime(calendarDatas.SelectedDate).Date;
                // Builds the date as year-month-day with no zero padding. For example, month 3 and
                // day 5 give a string ending in "-3-5". The fetch runs on the view model, and
                // ValidarTimeline below waits for the resulting list.
                App.Locator.Dashboard.BuscarUltimosComunicados(dt.Year.ToString() + "-" + dt.Month.ToString() + "-" + dt.Day.ToString());

                // The calendar closes as soon as a date is picked, and the selection is cleared so
                // the same date can be tapped again later.
                stkCalendarioDatas.IsVisible = false;                
                calendarDatas.SelectedDate = null;

                // Hands back the stripes of the last build, so the markings stay while the new
                // data loads. CarregarTimeline clears and rebuilds this same list when the data
                // arrives.
                calendarDatas.SpecialDates = _specialDate;

                calendarDatas.RaiseSpecialDatesChanged();

                // SelectedDate was just set to null, so this passes null. CarregarTimeline
                // therefore hides the calendar and pushes the new markings once the list is
                // filled.
                ValidarTimeline(calendarDatas.SelectedDate);

            };
            /*Evento Calendario Clicked*/

            BindingContext = App.Locator.Dashboard;

            // Starts null so the first ValidarTimeline waits for a real fetch.
            App.Locator.Dashboard.ListaComunicados = null;
        }


        void HandleNotificationReceived(OSNotification notification)
        {
        }
        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }
        /// <summary>
        /// Sends the school code and phone number as OneSignal tags, and keeps the first player id
        /// the app sees and sends it to the server.
        /// </summary>
        void IdAvailable(string playerID, string pushToken)
        {
            //Preencher tags do OneSignal
            if (string.IsNullOrEmpty(Login.UsuarioLocal.numeroCel) == true)
            {
                // Without a phone number, no tags are sent. The placeholder text makes the field
                // non-empty, so a later call would send it as a tag.
                Login.UsuarioLocal.numeroCel = "Numero nao encontrado!";
            }
            else
            {
                OneSignal.Current.SendTags(new Dictionary<string, string>() { { "CodEscola", Login.UsuarioLocal.escola }, { "NumeroCel", Login.UsuarioLocal.numeroCel } });
            }

            // Only the first player id is kept. Later ids from OneSignal are ignored. It is sent
            // here too, as the first load may have run before it came and sent none.
            if (App.playID == null)
            {
                // Stored before EnviarPlayerID so the call sends the id just received. From then
                // on, CarregarCSS sends this stored value on every reload.
                App.playID = playerID;
                App.Locator.Dashboard.EnviarPlayerID(Login.UsuarioLocal.escola, Login.UsuarioLocal.login, Login.UsuarioLocal.token, App.playID);
            }
        }



        /// <summary>
        /// Chooses between three paths each time the page shows. With no application resources yet,
        /// it fetches styles and then loads everything. If resources exist but no student is
        /// selected, or the bottom menu requested it, it reloads data through CarregarCSS.
        /// Otherwise it leaves the page as it was. A connection failure stops before any of these.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();




            // A normal appearance selects the first student in the carousel. Returning with
            // VoltarClicked set keeps the previous student instead, and clears the flag.
            if (App.Locator.Dashboard.CarouselViews != null && VoltarClicked != true)
            {
                AlunoSelecionado = App.Locator.Dashboard.CarouselViews[0];
            }
            else
            {
                VoltarClicked = false;
            }

            // Checks connectivity through the platform's IConnection. The result is read from
            // LoginStatus.ErroConexao on the next line.
            DependencyService.Get<IConnection>().ValidarInternet();

            if (LoginStatus.ErroConexao == true)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");

                // Returns without loading anything; the next OnAppearing tries again.
                return;
            }
            // An empty resource dictionary means the school styles have not been fetched yet.
            // BuscarCSS starts that fetch, and CarregarCSS polls until the resources appear.
            if (Application.Current.Resources.Count == 0)
            {
                // Shows the loading dialog from a task started with cTokenSource's token.
                Task.Factory.StartNew(() => { UserDialogs.Instance.ShowLoading(""); }, cTokenSource.Token);

                App.Locator.Dashboard.BuscarCSS();
                CarregarCSS();
            }
            else
            {                
                // Styles exist but no student is chosen yet, for example on the first appearance
                // after the carousel list was empty. CarregarCSS is run again to fetch students
                // and draw the page.
                if (AlunoSelecionado == null)
                {
                    Task.Factory.StartNew(() => { UserDialogs.Instance.ShowLoading(""); }, cTokenSource.Token);

                    // Shows the loading dialog directly as well as through the task above, so it
                    // appears whatever happens to that task.
                    UserDialogs.Instance.ShowLoading("");
                    CarregarCSS();
                    return;
                }

                if (MenuInferiorAtivo == true)
                {
                    UserDialogs.Instance.ShowLoading("");
                    CarregarCSS();

                }
            }            
        }
        /// <summary>
        /// Polls the application resources every second until they exist, then styles the header,
        /// calendar and bottom menu from named resources. Next it sizes the header controls per
        /// platform and starts the data loads. async void, so callers cannot await it; each retry
        /// is a new call, with no limit on the number of retries.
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
                    // Colours are read as strings from the resource dictionary and parsed with
                    // Color.FromHex, so each of these keys must hold a hex colour string.
                    if (Application.Current.Resources.Count > 0)
                    {
                        //Background StackHorizontal Cabeçalho
                        stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
                        
                        //Label Title
                        lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];

                        // Both calendar arrows share calendariodirecaoStyle. The month title and
                        // the day numbers share calendariodescricaoStyle.
                        calendarDatas.TitleLeftArrowTextColor = Color.FromHex(Application.Current.Resources["calendariodirecaoStyle"].ToString());
                        calendarDatas.TitleRightArrowTextColor = Color.FromHex(Application.Current.Resources["calendariodirecaoStyle"].ToString());
                        calendarDatas.TitleLabelTextColor = Color.FromHex(Application.Current.Resources["calendariodescricaoStyle"].ToString());
                        calendarDatas.DatesTextColor = Color.FromHex(Application.Current.Resources["calendariodescricaoStyle"].ToString());

                        boxMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString());
                        // The separator line is drawn at one third opacity over its resource
                        // colour, the same 0.33 used for the timeline's vertical connector lines.
                        boxMenuInferior.Opacity = 0.33;

                        //Background menu inferior
                        stkMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                        stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

                    }


                    /*Ajusta tamanho da statusbar*/
                    switch (Device.RuntimePlatform)
                    {
                        // Android uses 30-unit icons and a 60-unit header, iOS 20-unit icons and a
                        // 65-unit header. Any other platform keeps the sizes from the XAML.
                        case Device.Android:
                            //ajuste tamanho stackHorizontal
                            stkMenu.HeightRequest = 30;
                            stkMenu.WidthRequest = 30;
                            stkCabecalho.HeightRequest = 60;

                            stkCalendario.HeightRequest = 30;
                            stkCalendario.WidthRequest = 30;
                            btnCabecalho.HeightRequest = 30;
                            btnCabecalho.WidthRequest = 30;

                            btnCalendario.HeightRequest = 30;
                            btnCalendario.WidthRequest = 30;
                            break;

                        case Device.iOS:
                            //ajuste tamanho stackHorizontal
                            stkMenu.HeightRequest = 20;
                            stkMenu.WidthRequest = 20;
                            stkCabecalho.HeightRequest = 65;

                            stkCalendario.HeightRequest = 20;
                            stkCalendario.WidthRequest = 20;
                            btnCabecalho.HeightRequest = 20;
                            btnCabecalho.WidthRequest = 20;

                            btnCalendario.HeightRequest = 20;
                            btnCalendario.WidthRequest = 20;

                            break;
                    }
                    /*Ajusta tamanho da statusbar*/

                    btnCabecalho.Image = "menu" + Login.UsuarioLocal.estiloCSSEscola + ".png";
                    // Both header icons use the school's style suffix, in the same way as the
                    // bottom-menu images in the constructor.
                    btnCalendario.Image = "calendario" + Login.UsuarioLocal.estiloCSSEscola + ".png";
                    // With no student list yet, it fetches the students and then waits for them.
                    // Otherwise the list is reused and only the latest notices are fetched. In
                    // both cases the carousel and the timeline wait on their own properties being
                    // filled.
                    if (App.Locator.Dashboard.CarouselViews == null)
                    {
                        App.Locator.Dashboard.BuscarAlunos();
                        // App.playID is filled only by IdAvailable, so it can still be null here
                        // if the OneSignal callback has not fired yet; IdAvailable then sends it.
                        App.Locator.Dashboard.EnviarPlayerID(Login.UsuarioLocal.escola, Login.UsuarioLocal.login, Login.UsuarioLocal.token, App.playID);
                        ValidarCarousel();
                        ValidarTimeline(null);
                    }
                    else
                    {
                        // "ultima" asks the view model for the latest notices, the same argument
                        // used after a student switch and when the calendar closes.
                        App.Locator.Dashboard.BuscarUltimosComunicados("ultima");
                        App.Locator.Dashboard.EnviarPlayerID(Login.UsuarioLocal.escola, Login.UsuarioLocal.login, Login.UsuarioLocal.token, App.playID);
                        ValidarCarousel();
                        ValidarTimeline(null);
                    }

                }
        }
        /// <summary>
        /// Opens the side menu on the master-detail page held in Menu.MasterPage.
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e)
        {
            Menu.MasterPage.ShowMaster();
        }
        /// <summary>
        /// Checks CarouselViews every second until the view model fills it, then builds the
        /// carousel. Like the other polls, it never gives up on its own.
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
        /// <summary>
        /// Rebuilds the student carousel from scratch. The timeline stack is cleared where the
        /// timeline is drawn, since this can run after the timeline is already drawn.
        /// </summary>
        public void CarregarCarousel()
        {
            // Clears stkCarousel first so repeated calls never stack a second carousel.
            stkCarousel.Children.Clear();

            // Each item shows the student's photo in a 60x60 circle beside the name. The template
            // runs once per item the carousel shows, and the bindings read the AlunoModel
            // properties foto, codigo and nome.
            var carouselTemplate = new DataTemplate(() => //CriaItens 
            {
                var mainViewCarousel = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                #region Variáveis
                var MainStackCarousel = new StackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };


                var stkImagem = new StackLayout { };

                var imgAluno = new ImageCircle
                {
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit,
                    BorderThickness = 1,
                    BorderColor = Color.Gray
                };

                imgAluno.SetBinding(Image.SourceProperty, "foto");

                stkImagem.Children.Add(imgAluno);

                var stkNome = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

                // The code label is hidden but still bound, so each item keeps its student's
                // codigo.
                var lblCodigo = new Label
                {
                    IsVisible = false,
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblCodigo.SetBinding(Label.TextProperty, "codigo");

                var lblnome = new Label
                {
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblnome.SetBinding(Label.TextProperty, "nome");

                stkNome.Children.Add(lblCodigo);
                stkNome.Children.Add(lblnome);

                MainStackCarousel.Children.Add(stkImagem);
                MainStackCarousel.Children.Add(stkNome);

                mainViewCarousel.Children.Add(MainStackCarousel);
                #endregion

                return mainViewCarousel;
            });

            // ItemsSource is the view model's list itself, so the carousel shows the students
            // exactly as BuscarAlunos left them.
            var carousel = new CarouselView();
            carousel.ItemsSource = App.Locator.Dashboard.CarouselViews;
            carousel.ItemTemplate = carouselTemplate;
            carousel.HorizontalOptions = LayoutOptions.FillAndExpand;
            carousel.VerticalOptions = LayoutOptions.FillAndExpand;

            // Switching students clears the timeline and starts a new fetch. ListaComunicados is
            // nulled so ValidarTimeline waits for the new student's data instead of redrawing
            // the old list.
            carousel.ItemSelected += (sender, e) =>
            {
                // Students are compared by nome, not by reference, so selecting an item with the
                // same name as the current student does nothing.
                var aluno = e.SelectedItem as AlunoModel;

                if (AlunoSelecionado.nome != aluno.nome)
                {
                    UserDialogs.Instance.ShowLoading("");
                    AlunoSelecionado = aluno;
                    App.Locator.Dashboard.ListaComunicados = null;
                    AlunoChanged = true;
                    // Fetches the new student's latest notices. ListaComunicados was nulled just
                    // above, so the ValidarTimeline call below waits for this fetch rather than
                    // drawing the old data.
                    App.Locator.Dashboard.BuscarUltimosComunicados("ultima");
                    stkComunicados.Children.Clear();
                    ValidarTimeline(null);
                }
            };

            // The carousel is added to the page first and positioned afterwards.
            stkCarousel.Children.Add(carousel);

            if (AlunoSelecionado != null)
            {
                // Finds the selected student by name. If two students share a name, the later
                // index wins because the loop does not stop at the first match. For example, with
                // names A, B, A and A selected, Position ends at 2.
                for (int i = 0; i <= App.Locator.Dashboard.CarouselViews.Count - 1; i++)
                {
                    if (App.Locator.Dashboard.CarouselViews[i].nome == AlunoSelecionado.nome)
                    {
                        carousel.Position = i;
                    }
                }
            }

        }
        /// <summary>
        /// Static so other views can call it without a Dashboard instance. It only shows the "not
        /// available" alert.
        /// </summary>
        public static void AlertaMenuInferior()
        {
            UserDialogs.Instance.Alert("Acesso não disponível", "Atenção");
        }

        /*Calendario*/
        private void Calendario_Clicked(object sender, EventArgs e)
        {
            // Nulled first in both branches, so ValidarTimeline or CarregarCalendario waits for
            // the fetch started below instead of using the old list.
            App.Locator.Dashboard.ListaComunicados = null;

            if (stkCalendarioDatas.IsVisible == true)
            {
                stkCalendarioDatas.IsVisible = false;
                calendarDatas.SelectedDate = null;
                // Clears the selection and redraws the calendar before it is next opened.
                calendarDatas.RaiseSpecialDatesChanged();

                stkComunicados.Children.Clear();

                UserDialogs.Instance.ShowLoading("");
                App.Locator.Dashboard.BuscarUltimosComunicados("ultima");
                ValidarTimeline(null);
                
            }
            else
            {

                UserDialogs.Instance.ShowLoading("");
                // The empty string is passed through to BuscarUltimosComunicados as it stands.
                // CarregarCalendario then polls until the list is filled and makes the calendar
                // visible.
                App.Locator.Dashboard.BuscarUltimosComunicados("");
                CarregarCalendario();
            }
        }
        /// <summary>
        /// Polls ListaComunicados every second until it is not null, then draws the timeline. The
        /// date argument is carried through each retry but is not used when drawing.
        /// </summary>
        public async void ValidarTimeline(DateTime? _dataTimeline)
        {
            if (App.Locator.Dashboard.ListaComunicados == null)
            {
                await Task.Delay(1000);
                ValidarTimeline(_dataTimeline);
            }
            else
            {

                // Passing null makes CarregarTimeline hide the calendar and push the accumulated
                // special dates to it.
                CarregarTimeline(null);
            }
        }
        /// <summary>
        /// Rebuilds the timeline from ListaComunicados. Each element is one date group with a
        /// TimeLine list of entries, and each entry can produce several kinds of cards. While
        /// building the cards, it collects one list of calendar stripes per date group. When
        /// _dataTimeline is null it hides the calendar and pushes the new markings to it. It closes
        /// the loading dialog and warns when no card was made.
        /// </summary>
        public void CarregarTimeline(DateTime? _dataTimeline)
        {
            // Cleared here, so no cards or stripes from a previous student or load remain.
            stkComunicados.Children.Clear();
            // Cleared so the markings built below hold exactly one SpecialDate per date group of
            // the current list.
            _specialDate.Clear();
            // dataExibida marks that a date label was already shown for the current date. Later cards
            // of the same date blank their label, so the date appears once per group.
            bool dataExibida = false;
            if (_dataTimeline == null)
            {
                stkCalendarioDatas.IsVisible = false;
            }

            // A one-unit bar in the bottom-menu background colour marks the top of the timeline.
            var boxdiv = new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString()) };
            stkComunicados.Children.Add(boxdiv);
            var pattern = new List<Pattern>();
        
            // temboleto is shared across all date groups, so upcoming-slip cards come from the
            // first qualifying timeline entry of the whole list only. Later entries with upcoming
            // slips draw no slip cards and add no red stripes.
            bool temboleto = false;
            // temRegistro turns true as soon as any card is added. If it stays false, the "no records"
            // alert is shown at the end.
            bool temRegistro = false;

            foreach (var item in App.Locator.Dashboard.ListaComunicados)
            {
                // A new pattern list per date group, so each SpecialDate added after the inner
                // loop gets only its own date's stripes. dataExibida is reset too, so each group
                // shows its date once.
                pattern = new List<Pattern>();
                dataExibida = false;

                foreach (var itemTimeline in item.TimeLine)
                {
                    // The two slip branches exclude each other. The overdue card below is
                    // considered only when the entry has no upcoming slips at all.
                    if (itemTimeline.boletosAVencer.Count > 0)
                    {
                        // Only the first slip's linhaDigitavel is checked. If it is set, every
                        // slip in the entry gets a card, including any later ones without a
                        // typeable line.
                        if (itemTimeline.boletosAVencer[0].linhaDigitavel != null && !temboleto)
                        {
                            foreach (Boletos boleto in itemTimeline.boletosAVencer)
                            {
                                // One red stripe per upcoming slip, so three slips on one date add
                                // three red stripes to that date's calendar cell.
                                pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.Red });

                                var stkCabecalhoBoleto = new StackLayout
                                {
                                    Spacing = 0,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Padding = new Thickness(10, 0, 10, 0)
                                };

                                var stkLinhaV = new StackLayout
                                {
                                    Spacing = 0,
                                    WidthRequest = 2,
                                    Opacity = 0.33,
                                    BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                    HorizontalOptions = LayoutOptions.Center
                                };

                                var stkLinhaV1 = new StackLayout
                                {
                                    Spacing = 0,
                                    WidthRequest = 2,
                                    Opacity = 0.33,
                                    BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                    HorizontalOptions = LayoutOptions.Center
                                };
                                var stkLinhaV2 = new StackLayout
                                {
                                    Spacing = 0,
                                    WidthRequest = 2,
                                    Opacity = 0.33,
                                    BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                    HorizontalOptions = LayoutOptions.Center
                                };

                                // The circle marker sits in the middle column. Its border colour
                                // shows the card kind: red for upcoming slips, CD7068 for overdue
                                // ones, and named resource colours for the other kinds.
                                var imgCabecalho = new ImageCircle() { BorderColor = Color.Red, BorderThickness = 2 };

                                // The card's labels keep the slip's linhaDigitavel in ClassId, so
                                // the tap handler can copy it without holding a reference to the
                                // slip.
                                var lblAula = new Label
                                {
                                    Text = "Boleto a vencer em " + boleto.vencimento,
                                    ClassId = boleto.linhaDigitavel,
                                    TextColor = Color.Red,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                };

                                var lblComunicado = new Label
                                {
                                    Text = boleto.tipo,
                                    ClassId = boleto.linhaDigitavel,
                                    Style = (Style)Application.Current.Resources["labelStyle"],
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                };

                                var lblValor = new Label
                                {
                                    Text = "Valor: " + boleto.valor,
                                    ClassId = boleto.linhaDigitavel,
                                    Style = (Style)Application.Current.Resources["labelStyle"],
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                };

                                var lblData = new Label { };
                                // Pads the day to two digits and adds the pt-BR abbreviated month
                                // name. Day 5 has a one-character string, so it becomes "05",
                                // while day 12 stays "12". The same formula is used for every card
                                // kind below.
                                lblData.Text = item.Data.Day.ToString().Length != 1 ? item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month) : "0" + item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month);
                                lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                                lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                                lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                                lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                                // A slip card always shows its date. It sets dataExibida without
                                // checking it, so later cards of the same date hide theirs.
                                dataExibida = true;
                                
                                var gridCabecalho = new Grid
                                {
                                    RowSpacing = 0,
                                };

                                // All card grids share one layout. A 50-unit column holds the
                                // date, a 20-unit column holds the vertical line and circle, and a
                                // star column holds the text. Rows are 20 units, with the circle
                                // in row 1 between line segments.
                                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                                gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                                gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                                gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                                // Children.Add(view, left, right, top, bottom) uses exclusive
                                // right and bottom. For example, (lblValor, 2, 3, 3, 4) puts the
                                // label in column 2, row 3, while (lblData, 0, 3, 1, 4) starts the
                                // date at row 1 across the three columns.
                                gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                                gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                                gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                                gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                                gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                                gridCabecalho.Children.Add(lblAula, 2, 3, 1, 4);
                                gridCabecalho.Children.Add(lblComunicado, 2, 3, 2, 4);
                                gridCabecalho.Children.Add(lblValor, 2, 3, 3, 4);
                                stkCabecalhoBoleto.Children.Add(gridCabecalho);

                                // One recognizer serves the three labels, and the handler casts
                                // the sender to Label. Because of that it may only be attached to
                                // labels whose ClassId carries the typeable line.
                                var tgr = new TapGestureRecognizer();
                                tgr.NumberOfTapsRequired = 1;
                                tgr.Tapped += async (object sender, EventArgs e) =>
                                {
                                    var lblBoleto = (Label)sender;
                                    // Copies only after the user answers "Sim". IClipBoard is the
                                    // platform's clipboard service.
                                    if (await DisplayAlert("Boleto", "Copiar linha digitável?", "Sim", "Não"))
                                    {
                                        DependencyService.Get<IClipBoard>().Copiar(lblBoleto.ClassId);
                                    }
                                };

                                lblAula.GestureRecognizers.Add(tgr);
                                lblComunicado.GestureRecognizers.Add(tgr);
                                lblValor.GestureRecognizers.Add(tgr);

                                stkComunicados.Children.Add(stkCabecalhoBoleto);

                            }
                            // Set after the slip loop, so temboleto blocks slip cards in every
                            // later entry and group.
                            temRegistro = true;
                            temboleto = true;
                        }

                    }
                    else if (!string.IsNullOrEmpty(itemTimeline.boletosVencidos) && itemTimeline.boletosVencidos != "0")
                    {
                        // A single stripe for an entry with overdue slips, however many there are,
                        // in the fixed colour CD7068.
                        pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex("CD7068") });

                        var stkCabecalhoBoleto = new StackLayout
                        {
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(10, 0, 10, 0)
                        };

                        var stkLinhaV = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };

                        var stkLinhaV1 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };
                        var stkLinhaV2 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };

                        var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex("CD7068"), BorderThickness = 2 };

                        // The label shows the boletosVencidos string as received: the number of
                        // overdue slips.
                        var lblComunicado = new Label
                        {
                            Text = "Boleto(s) vencido(s): " + itemTimeline.boletosVencidos,
                            Style = (Style)Application.Current.Resources["labelStyle"],
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var lblData = new Label { };
                        // Uses the group's date, like the slip card, and shows it without checking
                        // dataExibida, so an overdue card always shows its date.
                        lblData.Text = item.Data.Day.ToString().Length != 1 ? item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month) : "0" + item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month);
                        lblData.VerticalOptions = LayoutOptions.CenterAndExpand;
                        lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                        lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        lblData.Style = (Style)Application.Current.Resources["labelStyle"];

             
                        var gridCabecalho = new Grid
                        {
                            RowSpacing = 0,
                        };

                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                        gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                        gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                        gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                        gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                        gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 4);

                        stkCabecalhoBoleto.Children.Add(gridCabecalho);

                        stkComunicados.Children.Add(stkCabecalhoBoleto);
                        temRegistro = true;
                    }

                    // The absence card is drawn for any DisciplinasFatas value other than the
                    // empty string, and the text shows the value as it stands.
                    if (itemTimeline.DisciplinasFatas != "")
                    {

                        var stkCabecalhoFalta = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 0, 10, 0) };

                        var stkLinhaV = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };
                        var stkLinhaV1 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };
                        var stkLinhaV2 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };

                        // Absence cards use opcaoNOPStyle for the circle and the heading colour.
                        var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex(Application.Current.Resources["opcaoNOPStyle"].ToString()), BorderThickness = 2 };

                        var lblComunicado = new Label
                        {
                            Text = "Falta(s)",
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.FromHex(Application.Current.Resources["opcaoNOPStyle"].ToString()),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var lblAula = new Label
                        {
                            Text = itemTimeline.DisciplinasFatas,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            LineBreakMode = LineBreakMode.WordWrap,
                            Style = (Style)Application.Current.Resources["labelStyle"],
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var lblData = new Label { };

                        lblData.Text = item.Data.Day.ToString().Length != 1 ? item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month) : "0" + item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month);
                        lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                        lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                        lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                        // The first card in a group that checks dataExibida shows the date, and
                        // every later one blanks it. Slip cards set the flag without checking it.
                        if (dataExibida == true)
                            lblData.Text = "";
                        else
                            dataExibida = true;

                        var gridCabecalho = new Grid
                        {
                            RowSpacing = 0,
                        };

                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        // The absence grid defines three rows, so its date and text span rows 1
                        // and 2 only, while the last line segment is placed at row 3.
                        gridCabecalho.Children.Add(lblData, 0, 3, 1, 3);
                        gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                        gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                        gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                        gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                        gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 3);
                        gridCabecalho.Children.Add(lblAula, 2, 3, 2, 3);

                        stkCabecalhoFalta.Children.Add(gridCabecalho);

                        stkComunicados.Children.Add(stkCabecalhoFalta);

                        // Tapping an absence opens the Comunicados page for the group's date with
                        // the "falta" mode, as a modal page without animation.
                        var tgr = new TapGestureRecognizer();
                        tgr.NumberOfTapsRequired = 1;
                        tgr.Tapped += (object sender, EventArgs e) =>
                        {
                            Navigation.PushModalAsync(new Comunicados(item.Data, "falta"), false);
                        };

                        stkCabecalhoFalta.GestureRecognizers.Add(tgr);

                        stkComunicados.Children.Add(stkCabecalhoFalta);
                        temRegistro = true;
                    }

                    // A virtual-room block is drawn only when the first room has a nomeDisciplina.
                    // Then every room in the entry gets its own card.
                    if (itemTimeline.salaVirtual.Count > 0 && itemTimeline.salaVirtual[0].nomeDisciplina != null)
                    {
                        // One stripe per entry, even with several rooms, in opcaoCOMStyle, the
                        // same colour notices use.
                        pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()) });

                        foreach (SalaVirtualModel itemSV in itemTimeline.salaVirtual)
                        {

                            var stkCabecalhoSalaVirtual = new StackLayout
                            {
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10, 0, 10, 0)
                            };

                            var stkLinhaV = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV1 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV2 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };

                            var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()), BorderThickness = 2 };

                            var lblComunicado = new Label
                            {
                                Text = "Sala Virtual",
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblAula = new Label
                            {
                                Text = itemSV.nomeDisciplina,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.WordWrap,
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblAulaPrazo = new Label
                            {
                                Text = "Prazo: " + itemSV.prazo,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                TextColor = Color.Red,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblData = new Label { };

                            // The date label comes from the room's prazoDateTime, not from the
                            // group's date. Because of dataExibida, it is shown only when this
                            // card is the first of its group.
                            lblData.Text = itemSV.prazoDateTime.Day.ToString().Length != 1 ? itemSV.prazoDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemSV.prazoDateTime.Month) : "0" + itemSV.prazoDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemSV.prazoDateTime.Month);
                            lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                            lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                            lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                            lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                            if (dataExibida == true)
                                lblData.Text = "";
                            else
                                dataExibida = true;

                            var gridCabecalho = new Grid
                            {
                                RowSpacing = 0,
                            };

                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                            gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                            gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                            gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                            gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                            gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                            gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 4);
                            gridCabecalho.Children.Add(lblAula, 2, 3, 2, 4);
                            gridCabecalho.Children.Add(lblAulaPrazo, 2, 3, 3, 4);

                            stkCabecalhoSalaVirtual.Children.Add(gridCabecalho);

                            // Each room card opens its own url in ComunicadosDetalhes. The lambda
                            // captures itemSV from the foreach, so each card keeps its own room.
                            var tgr = new TapGestureRecognizer();
                            tgr.NumberOfTapsRequired = 1;
                            tgr.Tapped += (object sender, EventArgs e) =>
                            {
                                Navigation.PushModalAsync(new ComunicadosDetalhes(itemSV.url, "Sala Virtual"), false);
                            };

                            stkCabecalhoSalaVirtual.GestureRecognizers.Add(tgr);
                            stkComunicados.Children.Add(stkCabecalhoSalaVirtual);

                            temRegistro = true;
                        }

                    }

                    // Notices follow the same rule as rooms: the first notice must have a codigo,
                    // then each notice gets a card, with one stripe for the entry.
                    if (itemTimeline.comunicados.Count > 0 && itemTimeline.comunicados[0].codigo != null)
                    {
                        pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()) });

                        foreach (ComunicadosModel itemCom in itemTimeline.comunicados)
                        {
                            var stkCabecalhoComunicado = new StackLayout
                            {
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10, 0, 10, 0)
                            };

                            var stkLinhaV = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV1 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV2 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };

                            var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()), BorderThickness = 2 };

                            var lblComunicado = new Label
                            {
                                Text = "Comunicado",
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblAula = new Label
                            {
                                Text = itemCom.titulo.Trim(),
                                LineBreakMode = LineBreakMode.WordWrap,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblData = new Label { };

                            // Uses the notice's own dataDateTime for the label, padded the same
                            // way.
                            lblData.Text = itemCom.dataDateTime.Day.ToString().Length != 1 ? itemCom.dataDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemCom.dataDateTime.Month) : "0" + itemCom.dataDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemCom.dataDateTime.Month);
                            lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                            lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                            lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                            lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                            if (dataExibida == true)
                                lblData.Text = "";
                            else
                                dataExibida = true;

                            var gridCabecalho = new Grid
                            {
                                RowSpacing = 0,
                            };

                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                            gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                            gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                            gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                            gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                            gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                            gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 4);
                            gridCabecalho.Children.Add(lblAula, 2, 3, 2, 4);

                            stkCabecalhoComunicado.Children.Add(gridCabecalho);

                            var tgr = new TapGestureRecognizer();
                            tgr.NumberOfTapsRequired = 1;
                            tgr.Tapped += (object sender, EventArgs e) =>
                            {
                                Navigation.PushModalAsync(new ComunicadosDetalhes(itemCom.url, "Comunicado"), false);
                            };

                            stkCabecalhoComunicado.GestureRecognizers.Add(tgr);

                            stkComunicados.Children.Add(stkCabecalhoComunicado);
                            temRegistro = true;
                        }
                    }

                    if (itemTimeline.ocorrencias.Count > 0 && itemTimeline.ocorrencias[0].codigo != null)
                    {
                        // The calendar stripe takes the card's colour, opcaoOCOStyle.
                        pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString()) });

                        // One card per incident, with opcaoOCOStyle for the circle and heading.
                        // Tapping opens the incident's url in ComunicadosDetalhes.
                        foreach (OcorrenciasModel itemOco in itemTimeline.ocorrencias)
                        {
                            var stkCabecalhoOcorrencia = new StackLayout
                            {
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10, 0, 10, 0)
                            };

                            var stkLinhaV = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV1 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };
                            var stkLinhaV2 = new StackLayout
                            {
                                Spacing = 0,
                                WidthRequest = 2,
                                Opacity = 0.33,
                                BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                                HorizontalOptions = LayoutOptions.Center
                            };

                            var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString()), BorderThickness = 2 };

                            var lblComunicado = new Label
                            {
                                Text = "Ocorrência",
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString()),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            var lblAula = new Label
                            {
                                Text = itemOco.titulo,
                                LineBreakMode = LineBreakMode.WordWrap,
                                Style = (Style)Application.Current.Resources["labelStyle"],
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            };

                            if (itemOco.lida == true)
                            {
                                imgCabecalho.Source = "";
                            }
                            else
                            {
                                imgCabecalho.Source = "";
                            }

                            var lblData = new Label { };
                            // The label uses the incident's dataDateTime, and is blanked when an
                            // earlier card in the group already showed a date.
                            lblData.Text = itemOco.dataDateTime.Day.ToString().Length != 1 ? itemOco.dataDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemOco.dataDateTime.Month) : "0" + itemOco.dataDateTime.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(itemOco.dataDateTime.Month);
                            lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                            lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                            lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                            lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                            if (dataExibida == true)
                                lblData.Text = "";
                            else
                                dataExibida = true;

                            var gridCabecalho = new Grid
                            {
                                RowSpacing = 0,
                            };

                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                            gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                            gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                            gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                            gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                            gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                            gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                            gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 4);
                            gridCabecalho.Children.Add(lblAula, 2, 3, 2, 4);

                            stkCabecalhoOcorrencia.Children.Add(gridCabecalho);
                            stkComunicados.Children.Add(stkCabecalhoOcorrencia);

                            var tgr = new TapGestureRecognizer();
                            tgr.NumberOfTapsRequired = 1;
                            tgr.Tapped += (object sender, EventArgs e) =>
                            {
                                Navigation.PushModalAsync(new ComunicadosDetalhes(itemOco.url, "Ocorrência"), false);
                            };

                            stkCabecalhoOcorrencia.GestureRecognizers.Add(tgr);
                            stkComunicados.Children.Add(stkCabecalhoOcorrencia);
                            temRegistro = true;
                        }
                    }

                    // The lesson card appears when aulas is neither null nor empty, and shows the
                    // whole aulas text under "Aula do Dia".
                    if (itemTimeline.aulas != null && itemTimeline.aulas != "")
                    {
                        pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoAULStyle"].ToString()) });

                        var stkCabecalhoAula = new StackLayout
                        {
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(10, 0, 10, 0)
                        };

                        var stkLinhaV = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };
                        var stkLinhaV1 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };
                        var stkLinhaV2 = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = 2,
                            Opacity = 0.33,
                            BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString()),
                            HorizontalOptions = LayoutOptions.Center
                        };

                        var imgCabecalho = new ImageCircle() { BorderColor = Color.FromHex(Application.Current.Resources["opcaoAULStyle"].ToString()), BorderThickness = 2 };

                        var lblComunicado = new Label
                        {
                            Text = "Aula do Dia",
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.FromHex(Application.Current.Resources["opcaoAULStyle"].ToString()),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var lblAula = new Label
                        {
                            Text = itemTimeline.aulas,
                            Style = (Style)Application.Current.Resources["labelStyle"],
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var lblData = new Label { };

                        // The lesson card uses the group's date and lets the label wrap.
                        lblData.Text = item.Data.Day.ToString().Length != 1 ? item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month) : "0" + item.Data.Day.ToString() + " " + _culture.DateTimeFormat.GetAbbreviatedMonthName(item.Data.Month);
                        lblData.LineBreakMode = LineBreakMode.WordWrap;
                        lblData.VerticalOptions = LayoutOptions.StartAndExpand;
                        lblData.HorizontalOptions = LayoutOptions.StartAndExpand;
                        lblData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        lblData.Style = (Style)Application.Current.Resources["labelStyle"];

                        if (dataExibida == true)
                            lblData.Text = "";
                        else
                            dataExibida = true;

                        var gridCabecalho = new Grid
                        {
                            RowSpacing = 0,
                        };

                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                        gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        gridCabecalho.Children.Add(lblData, 0, 3, 1, 4);
                        gridCabecalho.Children.Add(stkLinhaV, 1, 0);
                        gridCabecalho.Children.Add(imgCabecalho, 1, 1);
                        gridCabecalho.Children.Add(stkLinhaV1, 1, 2);
                        gridCabecalho.Children.Add(stkLinhaV2, 1, 3);
                        gridCabecalho.Children.Add(lblComunicado, 2, 3, 1, 4);
                        gridCabecalho.Children.Add(lblAula, 2, 3, 2, 4);

                        stkCabecalhoAula.Children.Add(gridCabecalho);

                        var tgr = new TapGestureRecognizer();
                        tgr.NumberOfTapsRequired = 1;
                        tgr.Tapped += (object sender, EventArgs e) =>
                        {                        
                            // Opens the Aulas page for the group's date, modally and without
                            // animation.
                            Navigation.PushModalAsync(new Aulas(item.Data), false);

                        };

                        stkCabecalhoAula.GestureRecognizers.Add(tgr);

                        stkComunicados.Children.Add(stkCabecalhoAula);
                        temRegistro = true;
                    }

                }
                // Appends one SpecialDate per timeline date to the list cleared above.
                _specialDate.Add(new SpecialDate(item.Data)
                { Selectable = true,
                    BackgroundPattern = new BackgroundPattern(1)
                    {
                        Pattern = pattern
                    }
                });

            }

            // With a null date, as every current caller passes, the calendar gets the markings
            // just built and is redrawn. Single selection is set so a tap picks one date for the
            // date-click handler.
            if (_dataTimeline == null)
            {
                calendarDatas.MultiSelectDates = false;
                calendarDatas.SpecialDates = _specialDate;
                calendarDatas.RaiseSpecialDatesChanged();
            }
            
            // Cancels the token used by OnAppearing's loading-dialog tasks.
            cTokenSource.Cancel();

            // Closes the dialog opened by whichever path started this load: a date click, a
            // student switch, the calendar button or OnAppearing.
            UserDialogs.Instance.HideLoading();

            // temRegistro is set only where a card is added, so an empty list, or groups whose
            // entries make no card, end in this alert. The alert is not awaited.
            if (!temRegistro)
            {
                DisplayAlert("HOME", "Nenhum registro encontrado.", "OK");
            }

        }
        /// <summary>
        /// Polls ListaComunicados every second like ValidarTimeline. Once the list is filled, it
        /// shows the calendar and rebuilds _specialDate with the same stripe rules as
        /// CarregarTimeline, without drawing cards.
        /// </summary>
        public async void CarregarCalendario()
        {
            if (App.Locator.Dashboard.ListaComunicados == null)
            {
                await Task.Delay(1000); //1 sec
                CarregarCalendario();
            }
            else
            {
                // The calendar is made visible, then redrawn once this pass's stripes are built.
                stkCalendarioDatas.IsVisible = true;
                // Cleared so the markings match the list just fetched, one SpecialDate per date
                // group.
                _specialDate.Clear();

                // Local to this pass. As in CarregarTimeline, only the first entry whose first
                // upcoming slip has a linhaDigitavel adds a red stripe, but here it adds one
                // stripe in total instead of one per slip.
                bool temboleto = false;

                List<Pattern> pattern = new List<Pattern>();
                foreach (var item in App.Locator.Dashboard.ListaComunicados)
                {
                    // A new list per date group, so every date's cell shows only its own stripes.
                    pattern = new List<Pattern>();

                    foreach (var itemTimeline in item.TimeLine)
                    {
                        if (itemTimeline.boletosAVencer.Count > 0)
                        {
                            if (itemTimeline.boletosAVencer[0].linhaDigitavel != null && !temboleto)
                            {
                                pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.Red });
                                temboleto = true;
                            }
                        }
                        else if (!string.IsNullOrEmpty(itemTimeline.boletosVencidos) && itemTimeline.boletosVencidos != "0")
                        {
                            // Overdue slips add the fixed CD7068 stripe only when the entry has no
                            // upcoming slips, the same exclusion the timeline uses.
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex("CD7068") });
                        }
                        // Here an entry with absences adds an opcaoNOPStyle stripe to its date's
                        // cell.
                        if (itemTimeline.DisciplinasFatas != "")
                        {
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoNOPStyle"].ToString()) });
                        }
                        // Rooms and notices both use opcaoCOMStyle, so an entry with both adds two
                        // stripes of the same colour.
                        if (itemTimeline.salaVirtual.Count > 0 && itemTimeline.salaVirtual[0].nomeDisciplina != null)
                        {
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()) });
                        }
                        if (itemTimeline.comunicados.Count > 0 && itemTimeline.comunicados[0].codigo != null)
                        {
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoCOMStyle"].ToString()) });
                        }
                        if (itemTimeline.ocorrencias.Count > 0 && itemTimeline.ocorrencias[0].codigo != null)
                        {
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString()) });
                        }
                        if (itemTimeline.aulas != null && itemTimeline.aulas != "")
                        {
                            pattern.Add(new Pattern { WidthPercent = 1, HightPercent = 0.25f, Color = Color.FromHex(Application.Current.Resources["opcaoAULStyle"].ToString()) });
                        }
                    }

                    // Fills the same list the timeline uses, cleared above.
                    _specialDate.Add(new SpecialDate(item.Data)
                    {
                        Selectable = true,
                        BackgroundPattern = new BackgroundPattern(1)
                        {
                            Pattern = pattern
                        }
                    });
                }
                // Hands the new markings to the calendar and asks it to redraw.
                calendarDatas.SpecialDates = _specialDate;
                calendarDatas.RaiseSpecialDatesChanged();

                // Closes the loading dialog shown by Calendario_Clicked before the fetch.
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
