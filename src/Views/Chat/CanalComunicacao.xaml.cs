/*
 * Shows the communication channels for the selected student: a carousel of students across the top
 * and, below it, a list of channels that opens a conversation when tapped. Each time the page
 * appears it checks the connection, clears the view model's Canais and asks the view model to
 * reload them for the selected student's code. CarregarCSS waits until app resources exist,
 * applies styles and then builds the carousel, whose selection reloads the channels.
 * BuscarCanalCom polls once a second until Canais is non-null and then shows the list. Navigation
 * details for a tapped channel come from the static canaisLocal, matched by idCanal.
 */
using Acr.UserDialogs;
using JaldeRia.Elements;
using JaldeRia.Elements.Chat;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Models.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JaldeRia.ViewsModel;
using JaldeRia.Views.Menu;

namespace JaldeRia.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CanalComunicacao : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance of the page; the tap handler looks up the
        /// tapped channel here by idCanal and reads Tipo, grupoDestino and Enviar from the first
        /// match.
        /// </summary>
        public static List<CanalModel> canaisLocal;
        /// <summary>
        /// Built once in the constructor and kept for the page's life; BuscarCanalCom re-adds this
        /// same instance to stkCanalCom on every load.
        /// </summary>
        private ListView lstCanais;
        /// <summary>
        /// Set on the first ItemTapped subscription so that later loads don't stack handlers, which
        /// would push several pages per tap.
        /// </summary>
        bool _tapAdicionado;

        public CanalComunicacao()
        {
            lstCanais = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(CellCanalComunicacao)),
                RowHeight = 80
            };

            // Each bottom-menu image is a base name with the school's style suffix appended, so a
            // suffix of 2 gives names such as "home2"; the trailing 3 is passed as given.
            MenuInferior.menuImage = new MenuInferiorItem($"pedagogico{Login.UsuarioLocal.estiloCSSEscola}", $"financeiro{Login.UsuarioLocal.estiloCSSEscola}", $"home{Login.UsuarioLocal.estiloCSSEscola}", $"mensagem{Login.UsuarioLocal.estiloCSSEscola}", $"transito{Login.UsuarioLocal.estiloCSSEscola}", 3);

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The ListView added later binds ItemsSource to "Canais" on the context it inherits
            // from here, so this view model is the one whose Canais BuscarCanalCom waits on.
            BindingContext = App.Locator.CanalComunicacao;

            int heightStatusBar;
            // The chosen value becomes the header's top padding: 10 on iOS and 0 everywhere else.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    heightStatusBar = 10;
                    break;
                default:
                    heightStatusBar = 0;
                    break;

            }

            stkCabecalho.Padding = new Thickness(0, heightStatusBar, 0, 0);



        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Unless the user came back through the back action, the first student in the carousel
            // becomes the selected one; after a back, the current selection is kept and the flag
            // is cleared so that the next appearance resets again.
            if(App.Locator.Dashboard.CarouselViews != null && Dashboard.VoltarClicked == false)
                Dashboard.AlunoSelecionado = App.Locator.Dashboard.CarouselViews[0];
            else
                Dashboard.VoltarClicked = false;

            DependencyService.Get<IConnection>().ValidarInternet();
            // With no connection the page stops here, so the channel list is neither cleared nor
            // reloaded.
            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                return;
            }


            // Clearing Canais first makes BuscarCanalCom, reached through CarregarCSS and
            // CarregarCarousel, wait for the reload below instead of showing the previous
            // student's channels.
            App.Locator.CanalComunicacao.Canais = null;

            CarregarCSS();
            App.Locator.CanalComunicacao.BuscarCanalCom(Dashboard.AlunoSelecionado.codigo);
            
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            MasterPage.ShowMaster();
        }

        public async void CarregarCSS()
        {
            // Resources may not be loaded yet when the page appears. Each retry starts a new call
            // after one second and ends the current one, so nothing below runs until the
            // dictionary has entries.
            if (Application.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);
                CarregarCSS();
                return;
            }


            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];

            boxMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString());
            boxMenuInferior.Opacity = 0.33;

            stkMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());

            // The header button and the menu holder are 30x30 on Android and 20x20 on iOS; other
            // platforms keep their sizes.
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
                default:
                    break;
            }


            btnCabecalho.Image = ($"menu{Login.UsuarioLocal.estiloCSSEscola.ToString()}.png");

            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

            // The carousel is built only after resources exist because its template reads
            // labelStyle from them.
            CarregarCarousel();


        }

        public void CarregarCarousel()
        {
            // Each call creates a new CarouselView, so clearing first keeps repeated appearances
            // from stacking carousels.
            stkCarousel.Children.Clear();

            var carouselTemplate = new DataTemplate(() =>
            {
                var mainLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var stckForImage = new StackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };


                var stkImagem = new StackLayout();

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

                var labelLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Carries the student code in the template but is never shown.
                var labelCodigo = new Label()
                {
                    IsVisible = false,
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                labelCodigo.SetBinding(Label.TextProperty, "codigo");

                var labelNome = new Label()
                {
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                labelNome.SetBinding(Label.TextProperty, "nome");


                labelLayout.Children.Add(labelCodigo);
                labelLayout.Children.Add(labelNome);

                stckForImage.Children.Add(stkImagem);
                stckForImage.Children.Add(labelLayout);


                mainLayout.Children.Add(stckForImage);
                return mainLayout;
            });

            #region Carousel view
            var carouselView = new CarouselView
            {
                ItemsSource = App.Locator.Dashboard.CarouselViews,
                ItemTemplate = carouselTemplate,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Students are compared by nome, not codigo, so picking one whose name matches the
            // current selection does nothing. Otherwise the loading dialog stays open until
            // BuscarCanalCom sees the new Canais and hides it.
            carouselView.ItemSelected += (sender, e) =>
            {
                var aluno = e.SelectedItem as AlunoModel;

                if (Dashboard.AlunoSelecionado.nome != aluno.nome)
                {
                    UserDialogs.Instance.ShowLoading("");
                    Dashboard.AlunoSelecionado = aluno;
                    Dashboard.AlunoChanged = true;
                    stkCanalCom.Children.Clear();

                    // Setting Canais to null before the view-model call makes the page's poll wait
                    // for this student's channels rather than reuse the old ones.
                    App.Locator.CanalComunicacao.Canais = null;

                    App.Locator.CanalComunicacao.BuscarCanalCom(Dashboard.AlunoSelecionado.codigo);
                    BuscarCanalCom();
                }



            };

            #endregion

            stkCarousel.Children.Add(carouselView);

            if (Dashboard.AlunoSelecionado != null)
            {
                // Moves the carousel to the selected student. The loop has no break, so with
                // duplicate names the last match wins: for names A, B, A with A selected, the
                // position is 2.
                for (int i = 0; i <= App.Locator.Dashboard.CarouselViews.Count - 1; i++)
                {
                    if (App.Locator.Dashboard.CarouselViews[i].nome == Dashboard.AlunoSelecionado.nome)
                        carouselView.Position = i;
                }
            }
            
            BuscarCanalCom();

        }






        public async void BuscarCanalCom()
        {

            var canais = new List<CanalModel>();


            // Polls once a second while Canais is null; each retry is a fresh async call, and the
            // current call ends after starting it.
            if (App.Locator.CanalComunicacao.Canais == null)
            {
                await Task.Delay(1000);
                BuscarCanalCom();
            }
            else
            {
                // The one list is detached and the container emptied before the list is re-added,
                // so each load shows a single list bound to the current Canais.
                lstCanais.ItemsSource = null;
                stkCanalCom.Children.Clear();

                lstCanais.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Canais");
                stkCanalCom.Children.Add(lstCanais);
                // Closes the loading dialog opened by a carousel change.
                UserDialogs.Instance.HideLoading();

                // The list lives as long as the page, so its tap handler is added on the first
                // render only.
                if (_tapAdicionado)
                    return;
                _tapAdicionado = true;

                lstCanais.ItemTapped += (senderlst, args) =>
                {
                    // Only idCanal and nomeCanal are read from the tapped row; every other value
                    // passed on comes from canaisLocal.
                    var canalselecionado = args.Item as CanalModel;

                    if (lstCanais.SelectedItem != null)
                    {
                        string _nomecanal = canalselecionado.nomeCanal;
                        canais =
                        (from c in CanalComunicacao.canaisLocal
                         where c.idCanal == canalselecionado.idCanal
                         select c).ToList();

                        // When grupoDestino is true, Mensagens opens directly with the channel id,
                        // type, name and send flag; when it is false, CanalGrupo opens for the
                        // same channel.
                        if (canais[0].grupoDestino == true)
                        {
                            Navigation.PushModalAsync(new Mensagens(0, canais[0].idCanal.Value, 0, canais[0].Tipo, _nomecanal, canais[0].grupoDestino, canais[0].Enviar, Login.UsuarioLocal.idUsuario), false);
                        }
                        else
                        {
                            Navigation.PushModalAsync(new CanalGrupo(canais[0].Tipo, canais[0].idCanal.Value, canais[0].grupoDestino, canais[0].Enviar, Login.UsuarioLocal.idUsuario), false);
                        }

                        // Clearing the selection removes the row highlight once the modal page has
                        // been pushed.
                        lstCanais.SelectedItem = null;

                        return;

                    }
                };


            }
        }
    }
}
