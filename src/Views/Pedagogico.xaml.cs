/*
 * Shows the pedagogical menu for one student, with a carousel of the user's students above it. The
 * constructor builds the list and bottom menu and binds the page to the shared Pedagogico view
 * model. OnAppearing chooses the student, checks connectivity, sets the view model's Pedagogico to
 * null and starts a fetch. CarregarCSS then styles the page and builds the carousel, and
 * BuscarAcessoPed polls until Pedagogico is non-null before showing the list. Shared state lives
 * in static Dashboard fields (AlunoSelecionado, VoltarClicked, AlunoChanged), and a null
 * Pedagogico means the data has not arrived yet.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pedagogico : ContentPage
    {
        /// <summary>
        /// Built in code and kept for the page's lifetime; it is placed into stkPedagogico only
        /// once data is available, and reused when the student changes.
        /// </summary>
        private ListView lstPedagogico;

        public Pedagogico()
        {
            lstPedagogico = new ListView
            {
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(JaldeRia.Elements.Chat.CellPedagogico)),
                RowHeight = 80,
            };

            // Each icon name gets the school's style suffix, so the bottom menu images follow the
            // school's theme.
            Elements.MenuInferior.menuImage = new Elements.MenuInferiorItem("pedagogico" + Login.UsuarioLocal.estiloCSSEscola, "financeiro" + Login.UsuarioLocal.estiloCSSEscola, "home" + Login.UsuarioLocal.estiloCSSEscola, "mensagem" + Login.UsuarioLocal.estiloCSSEscola, "transito" + Login.UsuarioLocal.estiloCSSEscola, 4);

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // Once lstPedagogico is added to stkPedagogico it inherits this context, which the
            // "Pedagogico" binding set in BuscarAcessoPed depends on.
            BindingContext = App.Locator.Pedagogico;
            // Only iOS gets 10 units of top padding on the header; every other platform gets 0.
            double margintop = 0;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    margintop = 10.0;
                    break;

                default:
                    margintop = 0;
                    break;
            }
            stkCabecalho.Padding = new Thickness(0, margintop, 0, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unless the user came back with the back button, selection resets to the first
            // student in the list; in the other case the flag is cleared so the next appearance
            // resets again.
            if (App.Locator.Dashboard.CarouselViews != null && !Dashboard.VoltarClicked)
            {
                Dashboard.AlunoSelecionado = App.Locator.Dashboard.CarouselViews[0];
            }
            else
            {
                Dashboard.VoltarClicked = false;
            }

            // The outcome of this check is read from LoginStatus.ErroConexao just below.
            DependencyService.Get<IConnection>().ValidarInternet();


            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                return;
            }
            
            // Clearing first marks the data as not loaded, so BuscarAcessoPed waits for this fetch
            // instead of showing the previous student's list.
            App.Locator.Pedagogico.Pedagogico = null;

            CarregarCSS();
            // The fetch is not awaited; its result is noticed through the view model's Pedagogico
            // property.
            App.Locator.Pedagogico.BuscarAcessoPedagogico(Dashboard.AlunoSelecionado.codigo);
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            JaldeRia.Views.Menu.MasterPage.ShowMaster();
        }

        /// <summary>
        /// Retries every second until the application resources are loaded, because every style
        /// below is looked up there; callers do not wait for it.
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
                stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
                lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
                // The colours are stored in the resources as hex strings and converted here.
                boxMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString());
                boxMenuInferior.Opacity = 0.33;
                stkMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());

                // Android uses 30 by 30 and iOS 20 by 20 for the menu button and its container;
                // other platforms keep the sizes from XAML.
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

                // For example, a suffix of "Azul" gives the file name "menuAzul.png".
                btnCabecalho.Image = @"menu" + Login.UsuarioLocal.estiloCSSEscola + ".png";

                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

                // Built only after the resources exist, since the carousel template reads
                // labelStyle from them.
                CarregarCarousel();

            }
        }

        public void CarregarCarousel()
        {
            #region Carousel

            // Emptied first, so each appearance rebuilds the carousel instead of adding a second
            // one.
            stkCarousel.Children.Clear();

            // Each item shows a 60 by 60 round photo next to the student's name; the bound code
            // label stays hidden.
            DataTemplate carouselTemplate = new DataTemplate(() =>
            {
                StackLayout Stk = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                StackLayout MainStack = new StackLayout { Padding = new Thickness(0, 0, 10, 0), Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };

                var imgFoto = new Elements.ImageCircle
                {
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit,
                    BorderThickness = 1,
                    BorderColor = Color.Gray,
                };
                imgFoto.SetBinding(Image.SourceProperty, "foto");

                StackLayout stkImage = new StackLayout
                {
                    Children = {
                        imgFoto
                    }
                };

                var lblCodigo = new Label() { IsVisible = false, Style = (Style)Application.Current.Resources["labelStyle"], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                lblCodigo.SetBinding(Label.TextProperty, "codigo");

                var lblNome = new Label() { Style = (Style)Application.Current.Resources["labelStyle"], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                lblNome.SetBinding(Label.TextProperty, "nome");

                StackLayout stkNome = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = {
                        lblCodigo,
                        lblNome,
                    }
                };

                MainStack.Children.Add(stkImage);
                MainStack.Children.Add(stkNome);

                Stk.Children.Add(MainStack);

                return Stk;
            });

            var carousel = new CarouselView
            {

               ItemsSource = App.Locator.Dashboard.CarouselViews,
               ItemTemplate = carouselTemplate,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               VerticalOptions = LayoutOptions.FillAndExpand,
           };





            // Students are compared by name. A different one shows a loading dialog, updates the
            // shared selection, flags AlunoChanged, empties the list and starts a new fetch;
            // BuscarAcessoPed hides the dialog once data arrives.
            carousel.ItemSelected += (sender, e) =>
            {

                var aluno = e.SelectedItem as AlunoModel;

                if (Dashboard.AlunoSelecionado.nome != aluno.nome)
                {
                    UserDialogs.Instance.ShowLoading("");
                    Dashboard.AlunoSelecionado = aluno;

                    Dashboard.AlunoChanged = true;

                    // Aqui faz as alterações;
                    stkPedagogico.Children.Clear();
                    App.Locator.Pedagogico.Pedagogico = null;

                    App.Locator.Pedagogico.BuscarAcessoPedagogico(Dashboard.AlunoSelecionado.codigo);
                    BuscarAcessoPed();
                }
            };

            stkCarousel.Children.Add(carousel);

            // Sets the starting position to the matching student. With several matches the last
            // one wins: if indexes 1 and 3 share the name, the position ends at 3.
            if (Dashboard.AlunoSelecionado != null)
            {
                for (int i = 0; i <= App.Locator.Dashboard.CarouselViews.Count-1 ; i++ )
                {
                    
                     if (App.Locator.Dashboard.CarouselViews[i].nome == Dashboard.AlunoSelecionado.nome)
                    {
                        carousel.Position = i;
                    }
                }
           
               
            }
           

            // Starts waiting for the fetch that OnAppearing or the carousel began.
            BuscarAcessoPed();

            #endregion
        }

        /// <summary>
        /// Polls once a second until the view model holds data, then re-binds the list and puts it
        /// back into the emptied container.
        /// </summary>
        public async void BuscarAcessoPed()
        {
            if (App.Locator.Pedagogico.Pedagogico == null)
            {
                await Task.Delay(1000);
                BuscarAcessoPed();
            }
            else
            {
                lstPedagogico.ItemsSource = null;
                stkPedagogico.Children.Clear();

                lstPedagogico.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Pedagogico");

                stkPedagogico.Children.Add(lstPedagogico);

                UserDialogs.Instance.HideLoading();


                // Removing before adding keeps a single handler attached, even though this runs
                // after every load.
                lstPedagogico.ItemTapped -= LstPedagogico_ItemTapped;
                lstPedagogico.ItemTapped += LstPedagogico_ItemTapped;
            }
        }

        private async void LstPedagogico_ItemTapped(object senderlst, ItemTappedEventArgs args)
        {
            var selectedItem = args.Item as PedagogicoModel;
            // The access text is compared in lower case against the fixed labels; any other value
            // opens nothing but still clears the selection.
            if (lstPedagogico.SelectedItem != null)
            {
                switch (selectedItem.acesso.ToLower())
                {
                    case "comunicados - faltas - ocorrências":
                       await Navigation.PushModalAsync(new Comunicados(), false);
                        break;
                    case "boletim":
                        await Navigation.PushModalAsync(new Boletim(),false);
                        break;
                    case "aulas":
                        await Navigation.PushModalAsync(new Aulas(), false);
                        break;
                    case "notas":
                        await Navigation.PushModalAsync(new Notas(), false);
                        break;

                }
                // Clears the row highlight once the modal page has been pushed.
                lstPedagogico.SelectedItem = null;
            }
        }
    }
}
