/*
 * Shows the students taken from the dashboard and, when one is tapped, asks the shared view model
 * to load that student's school location, waits for it, then shows a map button or a hint
 * depending on ESC_Ativo. The map button hands the gate's name and coordinates to the device's
 * external maps app. The constructor clears the stored location before anything can read it, so
 * each tap waits for a fresh load. Styles and the student list are loaded only when the connection
 * check reports no error.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using JaldeRia.Interfaces;
using System.Threading.Tasks;
using JaldeRia.ViewsModel;
using JaldeRia.Models;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using JaldeRia.Elements;

namespace JaldeRia.Views
{
    public partial class EstouChegando : ContentPage
    {
        /// <summary>
        /// Built in code rather than XAML; CarregarAlunos places it inside stkAlunos and binds its
        /// items to the view model's CarouselViews.
        /// </summary>
        ListView lstEstouChegando;
        /// <summary>
        /// Static, so one value is shared by every instance of the page; AbrirMapa and Mapa_Clicked
        /// both read it to choose between the map and the activation hint.
        /// </summary>
        public static bool ESC_Ativo = false;
        /// <summary>
        /// Set from the constructor argument; it picks the header icon and what the back button
        /// does.
        /// </summary>
        bool _modal;

        public EstouChegando(bool modal)
        {
            lstEstouChegando = new ListView()
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(CellEstouChegando)),
                RowHeight = 80,
                BackgroundColor = Color.Transparent,
            };

            // Only the non-modal page sets the bottom menu; each icon name gets the school's style
            // suffix appended, so suffix "X" gives "homeX". The trailing 2 is passed as is.
            if(!modal)
                MenuInferior.menuImage = new MenuInferiorItem($"pedagogico{Login.UsuarioLocal.estiloCSSEscola}",
                                                              $"financeiro{Login.UsuarioLocal.estiloCSSEscola}",
                                                              $"home{Login.UsuarioLocal.estiloCSSEscola}",
                                                              $"mensagem{Login.UsuarioLocal.estiloCSSEscola}",
                                                              $"transito{Login.UsuarioLocal.estiloCSSEscola}",
                                                              2);
            // Must run before the named controls such as stkCabecalho and lblAluno are used below,
            // since it creates them.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _modal = modal;

            // iOS gets 10 units of top padding on the header, every other platform 0.
            int top;
            switch (Device.RuntimePlatform)
            {
                default:
                    top = 0;
                    break;
                case Device.iOS:
                    top = 10;

                    break;
            }

            stkCabecalho.Padding = new Thickness(0, top, 0, 0);

            // Clearing the shared location here makes AbrirMapa wait for a load started from this
            // page instead of one left over from an earlier visit.
            App.Locator.EstouChegando.LocalizacaoColegio = null;

            BindingContext = App.Locator.EstouChegando;

            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            // ValidarInternet is expected to set LoginStatus.ErroConexao; on error only the alert
            // appears, so this instance never loads its styles or student list.
            DependencyService.Get<IConnection>().ValidarInternet();
            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                CarregarCSS();
            }
           

            stkAlunos.IsVisible = true;
            stkAluno.IsVisible = false;
        }

     

        public async void Mapa_Clicked(object sender, EventArgs e)
        {
            if(ESC_Ativo)
            {
                // Needs LocalizacaoColegio to be set. It is only shown after AbrirMapa has seen it
                // as non-null, and the end of this handler clears the location and hides the button.
                await CrossExternalMaps.Current.NavigateTo(App.Locator.EstouChegando.LocalizacaoColegio.nomePortaria, App.Locator.EstouChegando.LocalizacaoColegio.latitude, App.Locator.EstouChegando.LocalizacaoColegio.longitude, NavigationType.Default);
            }
            else
            {
                await DisplayAlert("Estou Chegando", "Para ver as rotas até a instituição de ensino ative o Estou Chegando, clicando sobre o botao do mapa!", "OK");
            }
            // Resets the location after every click, so the next child tap waits in AbrirMapa for
            // a fresh load instead of reusing this school's gate. The map button is hidden until
            // then, as it needs the location.
            App.Locator.EstouChegando.LocalizacaoColegio = null;
            stkMapa.IsVisible = false;
        }

        void Voltar_Clicked(object sender, EventArgs e)
        {
            // When the page was opened as a modal it is popped. Otherwise the back button opens
            // the side menu.
            if(_modal)
            {
                Navigation.PopModalAsync(false);
            }
            else
            {
                Menu.MasterPage.ShowMaster();
            }
        }


        public void CarregarCSS()
        {

            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            // backgroundAppStyle is stored as a hex string and converted with Color.FromHex; the
            // other keys are cast straight to Style.
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            btnMapa.Style = (Style)Application.Current.Resources["btnConfirmarLoginStyle"];
          

            // Header icons become 30 by 30 on Android and 20 by 20 on iOS; other platforms keep
            // their XAML sizes.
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

            // Both branches load the list; they differ only in the header image, a back arrow for
            // a modal and a menu icon otherwise, each with the school's style suffix.
            if(_modal)
            {
                btnCabecalho.Image = $"voltar{Login.UsuarioLocal.estiloCSSEscola}.png";
                CarregarAlunos();
            }
            else
            {
                btnCabecalho.Image = $"menu{Login.UsuarioLocal.estiloCSSEscola}.png";
                CarregarAlunos();
            }
        }

        public void CarregarAlunos()
        {
            // Clearing first leaves stkAlunos holding only this list.
            stkAlunos.Children.Clear();

            // The list shows the same collection object the dashboard holds, assigned by
            // reference.
            App.Locator.EstouChegando.CarouselViews = App.Locator.Dashboard.CarouselViews;

            // The path resolves against the page's BindingContext, which the constructor set to
            // this same view model.
            lstEstouChegando.SetBinding(ListView.ItemsSourceProperty, "CarouselViews");

            lstEstouChegando.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());


            stkAlunos.Children.Add(lstEstouChegando);

            lstEstouChegando.ItemTapped += delegate (object sender, ItemTappedEventArgs e)
            {
                // The tapped item is taken as an AlunoModel; its codigo selects which school
                // location is fetched.
                var aluno = e.Item as AlunoModel;

                // The load is started without being awaited; AbrirMapa then polls until the
                // location appears.
                App.Locator.EstouChegando.BuscarLocalizacaoColegio(aluno.codigo);

                AbrirMapa();

                // Clearing the selection lets the same student be tapped again.
                lstEstouChegando.SelectedItem = null;
            };

        }

        /// <summary>
        /// Polls once every 1000 ms until BuscarLocalizacaoColegio has filled LocalizacaoColegio, then
        /// shows the map button or the activation hint. Each retry is a new async call, so it keeps
        /// going with no limit while the location stays null.
        /// </summary>
        public async void AbrirMapa()
        {
            if (App.Locator.EstouChegando.LocalizacaoColegio == null)
            {
                await Task.Delay(1000);
                AbrirMapa();  
            }
            else
            {
                
                if(ESC_Ativo)
                {
                    // Only reveals the button; the directions open from Mapa_Clicked.
                    stkMapa.IsVisible = true;                    
                }
                else
                {
                    await DisplayAlert("Estou Chegando", "Para ver as rotas até a instituição de ensino ative o Estou Chegando, clicando sobre o botao do mapa!", "OK");
                }
                
            }
           
        }
    }
}
