/*
 * Shows a page of highlight items for one student, with a carousel on top for switching between
 * students. On each appearance it checks connectivity, clears the view model's Destaques list and
 * starts a fetch. CarregarCSS then polls once per second until application resources exist, styles
 * the header and builds the carousel. BuscarDestaques polls in the same way until the view model's
 * Destaques is non-null, then binds the list. A null Destaques therefore means "still loading",
 * and the static Dashboard.AlunoSelecionado decides which student the carousel starts on.
 */
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using JaldeRia.Elements;
using JaldeRia.Elements.Chat;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Destaques : ContentPage
    {
        /// <summary>
        /// Created once per page and reused: each completed BuscarDestaques removes it from
        /// stkDestaques and adds it back rather than building a new list.
        /// </summary>
        ListView lstDestaques = new ListView
        {
            SeparatorColor = Color.Transparent,
            SeparatorVisibility = SeparatorVisibility.None,
            BackgroundColor = Color.Transparent,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ItemTemplate = new DataTemplate(typeof(CellDestaques)),
            RowHeight = 80,
        };

        /// <summary>
        /// The binding context is the locator's Destaques view model, so the list's "Destaques"
        /// binding resolves to that view model's Destaques property. iOS gets 15 units of top
        /// padding on the header; other platforms get none.
        /// </summary>
        public Destaques()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = App.Locator.Destaques;

            if (Device.RuntimePlatform == Device.iOS)
                stkCabecalho.Padding = new Thickness(0, 15, 0, 0);
            else
                stkCabecalho.Padding = new Thickness(0, 0, 0, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // ErroConexao is read right after this call; when it is true the page shows an alert
            // and loads nothing.
            DependencyService.Get<IConnection>().ValidarInternet();
            if (ViewsModel.LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                return;
            }

            // Nulling this before the fetch makes the page's polling wait for fresh data instead
            // of binding the list from an earlier visit.
            App.Locator.Destaques.Destaques = null;
            // CarregarCSS is async void and not awaited, so OnAppearing returns at once and the
            // view model fetch on the next line runs alongside it.
            CarregarCSS();
            App.Locator.Destaques.BuscarDestaques();
        }

        void Voltar_Clicked(object sender, EventArgs e)
        {
            // Closes this modal page without animation; the returned task is not awaited.
            Navigation.PopModalAsync(false);
        }

        public async void CarregarCSS()
        {
            // An empty resource dictionary is treated as not loaded yet. The method retries every
            // 1000 ms through a new async void call, with no retry limit.
            if (Application.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);

                CarregarCSS();
            }
            else
            {
                stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];


                lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];

                // Only Android and iOS get explicit sizes; any other platform keeps the sizes from
                // XAML.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        stkCabecalho.HeightRequest = 60;
                        stkMenu.HeightRequest = 30;
                        stkMenu.WidthRequest = 30;
                        btnCabecalho.HeightRequest = 30;
                        btnCabecalho.WidthRequest = 30;
                        break;


                    case Device.iOS:
                        stkCabecalho.HeightRequest = 65;
                        stkMenu.HeightRequest = 20;
                        stkMenu.WidthRequest = 20;
                        btnCabecalho.HeightRequest = 20;
                        btnCabecalho.WidthRequest = 20;
                        break;
                }

                // The file name is built from the school style value; for a value of "2" it
                // becomes "voltar2.png".
                btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola + ".png";

                // The resource value is turned into a string and parsed as a hex color.
                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

                // The carousel is built only at this point because its item template reads the
                // "labelStyle" resource.
                CarregarCarousel();
            }
        }

        public void CarregarCarousel()
        {
            // Clearing first stops a second appearance from stacking another carousel on the
            // first.
            stkCarousel.Children.Clear();

            // Each item shows a 60x60 round image bound to foto and a label bound to nome, plus a
            // hidden label bound to codigo.
            var carouselTemplate = new DataTemplate(() =>
            {
                var stkItem = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var stkFoto = new StackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                var stkImg = new StackLayout();
                var imgFoto = new ImageCircle
                {
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit,
                    BorderThickness = 1,
                    BorderColor = Color.Gray,
                };
                imgFoto.SetBinding(Image.SourceProperty, "foto");
                stkImg.Children.Add(imgFoto);

                var stkLabel = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };

                var lblCodigo = new Label
                {
                    IsVisible = false,
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblCodigo.SetBinding(Label.TextProperty, "codigo");

                var lblNome = new Label
                {
                    Style = (Style)Application.Current.Resources["labelStyle"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblNome.SetBinding(Label.TextProperty, "nome");

                stkLabel.Children.Add(lblCodigo);
                stkLabel.Children.Add(lblNome);

                stkFoto.Children.Add(stkImg);
                stkFoto.Children.Add(stkLabel);

                stkItem.Children.Add(stkFoto);

                return stkItem;
            });

            // The items come from the Dashboard view model's CarouselViews collection, which is
            // shared with that page.
            var carousel = new CarouselViewControl
            {
                ItemsSource = App.Locator.Dashboard.CarouselViews,
                ItemTemplate = carouselTemplate,
                ShowArrows = true,
                ArrowsTransparency = 0.8F,
                ArrowsBackgroundColor = Color.Transparent,
                ArrowsTintColor = Color.Gray,
                InterPageSpacing = 10,
                ShowIndicators = true,
                CurrentPageIndicatorTintColor = Color.Gray,
                IndicatorsTintColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Selects the index whose codigo matches the selected student. If several match, the
            // last one wins; if none match, the carousel keeps its default position.
            if (Dashboard.AlunoSelecionado != null)
            {
                for (int i = 0; i <= App.Locator.Dashboard.CarouselViews.Count - 1; i++)
                {
                    if (App.Locator.Dashboard.CarouselViews[i].codigo == Dashboard.AlunoSelecionado.codigo)
                        carousel.Position = i;
                }
            }

            // When the new page holds a different object (compared by reference), this shows a
            // loading dialog, stores the new student and clears both cached lists. It then starts
            // both fetches and polls again. That poll's HideLoading closes the dialog once the new
            // Destaques arrive.
            carousel.PositionSelected += (senderCarousel, eCarousel) =>
            {
                var newValue = eCarousel.NewValue;

                if (Dashboard.AlunoSelecionado != App.Locator.Dashboard.CarouselViews[newValue])
                {
                    UserDialogs.Instance.ShowLoading("");
                    Dashboard.AlunoChanged = true;
                    Dashboard.AlunoSelecionado = App.Locator.Dashboard.CarouselViews[newValue];
                    stkDestaques.Children.Clear();
                    App.Locator.Destaques.Destaques = null;
                    App.Locator.Dashboard.ListaAcessos = null;
                    App.Locator.Dashboard.BuscarAcessos();
                    App.Locator.Destaques.BuscarDestaques();
                    BuscarDestaques();
                }
            };
            stkCarousel.Children.Add(carousel);

            // The first load goes through the same polling path as later student changes.
            BuscarDestaques();
        }

        /// <summary>
        /// Polls every 1000 ms with no limit; it ends only once the view model's Destaques becomes
        /// non-null.
        /// </summary>
        public async void BuscarDestaques()
        {
            if (App.Locator.Destaques.Destaques == null)
            {
                await Task.Delay(1000);
                BuscarDestaques();
            }
            else
            {
                // The old source is dropped and the binding is set again, so the list reads the
                // view model's current collection.
                lstDestaques.ItemsSource = null;
                stkDestaques.Children.Clear();
                lstDestaques.SetBinding(ListView.ItemsSourceProperty, "Destaques");
                stkDestaques.Children.Add(lstDestaques);
                UserDialogs.Instance.HideLoading();

                // Removing the handler before adding it keeps exactly one subscription, however
                // many times this runs.
                lstDestaques.ItemTapped -= LstDestaques_ItemTapped;
                lstDestaques.ItemTapped += LstDestaques_ItemTapped;
            }
        }

        void LstDestaques_ItemTapped(object senderlst, ItemTappedEventArgs args)
        {
            var destaque = args.Item as DestaquesModel;
            // Navigates only while an item is selected; destaque is null if the tapped item is
            // not a DestaquesModel.
            if (lstDestaques.SelectedItem != null)
            {
                // Opens the detail page modally and without animation, passing the item's url and
                // the string "Destaques".
                Navigation.PushModalAsync(new ComunicadosDetalhes(destaque.url, "Destaques"), false);
            }
        }
    }
}
