/*
 * Implements a bottom navigation bar that replaces the app's root page with one of five sections
 * when tapped. The constructor copies button images from the static menuImage and then starts two
 * async void methods without awaiting them. CarregaEstilo waits for the application resources,
 * applies the styles and highlights the active section. BuscarNotificacoes fetches notifications
 * and shows an alert badge. Each navigation sets Dashboard.MenuInferiorAtivo before swapping
 * MainPage; the Financeiro and Transito sections first check UsuarioLocal permission flags and
 * otherwise call Dashboard.AlertaMenuInferior.
 */
using JaldeRia.API;
using JaldeRia.Models;
using JaldeRia.Views;
using static JaldeRia.Views.Login;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Elements
{
    public partial class MenuInferior : StackLayout
    {
        /// <summary>
        /// Static, so every MenuInferior built afterwards reads whatever was last assigned here;
        /// while it is null the buttons keep their XAML images and no section is highlighted.
        /// </summary>
        public static MenuInferiorItem menuImage;
        /// <summary>
        /// Used only by BuscarNotificacoes to fetch notifications.
        /// </summary>
        private readonly APIChat _apiChat = new APIChat();
        public MenuInferior()
        {
            InitializeComponent();

            // Not awaited, so the constructor continues while styling may still be waiting; the
            // highlight and colours can appear a second or more after the bar is shown.
            CarregaEstilo();

            // The null guard matters because menuImage is only ever set from outside this class.
            if (menuImage != null)
            {
                btnPedagogico.Image = menuImage.PedagogicoImage;
                btnFinanceiro.Image = menuImage.FinanceiroImage;
                btnHome.Image = menuImage.HomeImage;
                btnMensagem.Image = menuImage.MensagensImage;
                btnTransito.Image = menuImage.TransitoImage;
            }

            // Also started without awaiting; the badge stays in its XAML state until notifications
            // arrive.
            BuscarNotificacoes();


            // Each recognizer is attached to both the active stack and the normal grid, so taps
            // work whichever variant CarregaEstilo has made visible. The lambdas are marked async
            // but contain no await, so they run synchronously.
            var tapHome = new TapGestureRecognizer();
            tapHome.NumberOfTapsRequired = 1;
            tapHome.Tapped += async (sender, e) =>
            {
                JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                // Assigning MainPage replaces the whole root page instead of pushing onto a
                // navigation stack, so this navigation leaves no back entry.
                Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Dashboard");
            };

            stkHomeAtivo.GestureRecognizers.Add(tapHome);
            gridHome.GestureRecognizers.Add(tapHome);

            var tapFinanceiro = new TapGestureRecognizer();
            tapFinanceiro.NumberOfTapsRequired = 1;
            tapFinanceiro.Tapped += async (sender, e) => 
            {
                // Sections gated by a UsuarioLocal flag show the Dashboard alert instead of
                // navigating when the flag is false.
                if (UsuarioLocal.menuFinanceiro)
                {
                    JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                    Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Financeiro");
                }
                else
                {
                    Views.Dashboard.AlertaMenuInferior();
                }
            };
            stkFinanceiroAtivo.GestureRecognizers.Add(tapFinanceiro);
            gridFinanceiro.GestureRecognizers.Add(tapFinanceiro);

            var tapMensagem = new TapGestureRecognizer();
            tapMensagem.NumberOfTapsRequired = 1;
            tapMensagem.Tapped += async (sender, e) =>
            {
                JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("CanalComunicacao");
            };
            stkMensagemAtivo.GestureRecognizers.Add(tapMensagem);
            gridMensagem.GestureRecognizers.Add(tapMensagem);

            var tapTransito = new TapGestureRecognizer();
            tapTransito.NumberOfTapsRequired = 1;
            tapTransito.Tapped += async (sender, e) =>
            {
                if (UsuarioLocal.menuTransito)
                {
                    JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                    Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("EstouChegando");
                }
                else
                {
                    Views.Dashboard.AlertaMenuInferior();
                }
            };
            stkTransitoAtivo.GestureRecognizers.Add(tapTransito);
            gridTransito.GestureRecognizers.Add(tapTransito);

            var tapPedagogico = new TapGestureRecognizer();
            tapPedagogico.NumberOfTapsRequired = 1;
            tapPedagogico.Tapped += (sender, e) =>
            {
                JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Pedagogico");
            };

            stkPedagogicoAtivo.GestureRecognizers.Add(tapPedagogico);
            gridPedagogico.GestureRecognizers.Add(tapPedagogico);
        }

        /// <summary>
        /// The *_Clicked handlers repeat the tap handlers' logic, so a change to a section name or
        /// permission check has to be made in both places.
        /// </summary>
        void Pedagogico_Clicked(object sender, EventArgs e)
        {
            JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
            Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Pedagogico");
        }

        void Financeiro_Clicked(object sender, EventArgs e)
        {
            if (UsuarioLocal.menuFinanceiro)
            {
                JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Financeiro");
            }
            else
            {
                Views.Dashboard.AlertaMenuInferior();
            }
        }

        void Home_Clicked(object sender, EventArgs e)
        {
            JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
            Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("Dashboard");
        }

        void Mensagem_Clicked(object sender, EventArgs e)
        {
            JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
            Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("CanalComunicacao");
        }

        void Transito_Clicked(object sender, EventArgs e)
        {
            
            if (UsuarioLocal.menuTransito)
            {
                JaldeRia.Views.Dashboard.MenuInferiorAtivo = true;
                Application.Current.MainPage = new JaldeRia.Views.Menu.MasterPage("EstouChegando");
            }
            else
            {
                Views.Dashboard.AlertaMenuInferior();
            }
        }

        /// <summary>
        /// Polls until Application.Current.Resources has entries, retrying every 1000 ms with no
        /// limit. For example, if resources load at 2.5 s, the checks at 0, 1 and 2 s fail and the
        /// one at 3 s applies the styles. Each retry is a fresh async call that starts after the
        /// await, so the recursion does not deepen the stack.
        /// </summary>
        public async void CarregaEstilo()
        {
            if (Application.Current.Resources.Count == 0)
            {
                await System.Threading.Tasks.Task.Delay(1000);
                CarregaEstilo();
            }
            else
            {
                if (Application.Current.Resources.Count > 0)
                {
                    // The value under each key is cast or converted as shown, so menuStackStyle
                    // must be a Style and both background resources must be hex colour strings; a
                    // missing key fails at the indexer.
                    gridPrincipal.Style = (Style)Application.Current.Resources["menuStackStyle"];
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                }


                // Without menuImage no section is highlighted, as the constructor allows.
                if (menuImage == null)
                    return;

                // MenuAtivo codes: 0 Home, 1 Financeiro, 2 Transito, 3 Mensagem, 4 Pedagogico. The
                // chosen section hides its normal grid, shows its Ativo grid and loads an image
                // named prefix + estiloCSSEscola + "ativo". If estiloCSSEscola were 2, code 1
                // would load "financeiro2ativo". Any other code leaves the XAML visibility
                // unchanged.
                if (menuImage.MenuAtivo == 0)
                {
                    imgHomeAtivo.Source = "home" + UsuarioLocal.estiloCSSEscola.ToString() + "ativo";

                    gridFinanceiro.IsVisible = true;
                    gridFinanceiroAtivo.IsVisible = false;

                    gridHome.IsVisible = false;
                    gridHomeAtivo.IsVisible = true;

                    gridMensagem.IsVisible = true;
                    gridMensagemAtivo.IsVisible = false;

                    gridTransito.IsVisible = true;
                    gridTransitoAtivo.IsVisible = false;

                    gridPedagogico.IsVisible = true;
                    gridPedagogicoAtivo.IsVisible = false;

                }
                if (menuImage.MenuAtivo == 1)
                {
                    imgFinanceiroAtivo.Source = "financeiro" + UsuarioLocal.estiloCSSEscola.ToString() + "ativo";

                    gridFinanceiro.IsVisible = false;
                    gridFinanceiroAtivo.IsVisible = true;

                    gridHome.IsVisible = true;
                    gridHomeAtivo.IsVisible = false;

                    gridMensagem.IsVisible = true;
                    gridMensagemAtivo.IsVisible = false;

                    gridTransito.IsVisible = true;
                    gridTransitoAtivo.IsVisible = false;

                    gridPedagogico.IsVisible = true;
                    gridPedagogicoAtivo.IsVisible = false;
                }
                if (menuImage.MenuAtivo == 2)
                {
                    // The Transito image uses the prefix "localizacao", not the section name, so
                    // the image file must follow that name.
                    imgTransitoAtivo.Source = "localizacao" + UsuarioLocal.estiloCSSEscola.ToString() + "ativo";

                    gridFinanceiro.IsVisible = true;
                    gridFinanceiroAtivo.IsVisible = false;

                    gridHome.IsVisible = true;
                    gridHomeAtivo.IsVisible = false;

                    gridMensagem.IsVisible = true;
                    gridMensagemAtivo.IsVisible = false;

                    gridTransito.IsVisible = false;
                    gridTransitoAtivo.IsVisible = true;

                    gridPedagogico.IsVisible = true;
                    gridPedagogicoAtivo.IsVisible = false;
                }
                if (menuImage.MenuAtivo == 3)
                {
                    imgMensagemAtivo.Source = "mensagem" + UsuarioLocal.estiloCSSEscola.ToString() + "ativo";

                    gridFinanceiro.IsVisible = true;
                    gridFinanceiroAtivo.IsVisible = false;

                    gridHome.IsVisible = true;
                    gridHomeAtivo.IsVisible = false;

                    gridMensagem.IsVisible = false;
                    gridMensagemAtivo.IsVisible = true;

                    gridTransito.IsVisible = true;
                    gridTransitoAtivo.IsVisible = false;

                    gridPedagogico.IsVisible = true;
                    gridPedagogicoAtivo.IsVisible = false;
                }
                if (menuImage.MenuAtivo == 4)
                {
                    imgPedagogicoAtivo.Source = "pedagogico" + UsuarioLocal.estiloCSSEscola.ToString() + "ativo";

                    gridFinanceiro.IsVisible = true;
                    gridFinanceiroAtivo.IsVisible = false;

                    gridHome.IsVisible = true;
                    gridHomeAtivo.IsVisible = false;

                    gridMensagem.IsVisible = true;
                    gridMensagemAtivo.IsVisible = false;

                    gridTransito.IsVisible = true;
                    gridTransitoAtivo.IsVisible = false;

                    gridPedagogico.IsVisible = false;
                    gridPedagogicoAtivo.IsVisible = true;
                }

           }
        }

        /// <summary>
        /// Stores the result in the static Login.notificacoes, which other code reads through the
        /// using static import. A null result triggers a new API call after 1000 ms, repeated with
        /// no limit until the service returns a value.
        /// </summary>
        public async void BuscarNotificacoes()
        {
            Views.Login.notificacoes = await _apiChat.BuscarNotificacoes(UsuarioLocal.token, UsuarioLocal.escola, UsuarioLocal.login);

            if(Views.Login.notificacoes == null)
            {
                await System.Threading.Tasks.Task.Delay(1000);
                BuscarNotificacoes();
            }
            else if (Views.Login.notificacoes != null)
            {
                // Only on Android the badge is shrunk to 15 units with font size 10; other
                // platforms keep the XAML sizes.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    Badge.HeightRequest = 15;
                    Badge.WidthRequest = 15;
                    Badge.BadgeRadius = 15;
                    Badge.FontSize = 10;
                }

                // Reads element 0, so a non-null result must contain at least one item; an empty
                // list fails here. The badge is shown only when that first item's existe is true,
                // and its text is always "!".
                Badge.IsVisible = notificacoes[0].existe;
                Badge.Text = "!";
            }
        }
    }

    /// <summary>
    /// Holds the five button image names and the active-section code that the MenuInferior
    /// constructor and CarregaEstilo read through the static menuImage.
    /// </summary>
    public class MenuInferiorItem
    {

        public string PedagogicoImage { get; set; }
        public string FinanceiroImage { get; set; }
        public string HomeImage { get; set; }
        public string MensagensImage { get; set; }
        public string TransitoImage { get; set; }

        /// <summary>
        /// Expected range 0 to 4, matching the branches in CarregaEstilo; any other value
        /// highlights no section.
        /// </summary>
        public int MenuAtivo { get; set; }

        /// <summary>
        /// The image names become the buttons' images in the MenuInferior constructor, so they
        /// must be names the platform can resolve as image files.
        /// </summary>
        public MenuInferiorItem(string pedagogico, string financeiro, string home, string mensagens, string transito, int menu)
        {
            PedagogicoImage = pedagogico;
            FinanceiroImage = financeiro;
            HomeImage = home;
            MensagensImage = mensagens;
            TransitoImage = transito;
            MenuAtivo = menu;
        }
    }


}
