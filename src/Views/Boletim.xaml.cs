/*
 * Shows the student picked on the dashboard (name and photo) above a table of values per
 * discipline, with data taken from the shared view model App.Locator.Boletim. A null Boletim
 * property on that view model means "data pending". The page clears it, asks for a phase with
 * BuscarBoletim, then polls once a second until it becomes non-null, and finally rebuilds the
 * table from Valores (column headers) and DisciplinaBoletim (rows). Phase 1 is loaded at start-up,
 * and each carousel selection repeats the clear, poll and request cycle for the chosen phase.
 */
using Acr.UserDialogs;
using JaldeRia.Elements;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldeRia.Views {
    public partial class Boletim : ContentPage {
        private ListView lstBoletim = new ListView
        {
            SeparatorColor = Color.Transparent,
            SeparatorVisibility = SeparatorVisibility.None,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ItemTemplate = new DataTemplate(typeof(CellBoletim)),
            RowHeight = 40
        };

        public Boletim() {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = App.Locator.Boletim;
            // Clears any result left from an earlier visit, so polling waits for fresh data
            // instead of drawing a stale table at once.
            App.Locator.Boletim.Boletim = null;

            // Top padding of the header is 10 on iOS and 0 on every other platform.
            var tamanho = 0;
            switch(Device.RuntimePlatform)
            {
                case Device.iOS:
                    tamanho = 10;
                    break;
            }

            stkCabecalho.Padding = new Thickness(0, tamanho, 0, 0);

            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            // ErroConexao is read right after this call. When it is set, only the alert appears,
            // and neither styling nor the phase 1 request happens.
            DependencyService.Get<IConnection>().ValidarInternet();
            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                CarregarCSS();
            }
            
            // Order matters: Boletim is nulled before polling starts, so the poller cannot pick up
            // the previous phase's data. The new request is sent after that.
            carTrimestre.ItemSelected += (sender, e) => {
                var fase = ((CarouselView)sender).Item as FaseModel;
                App.Locator.Boletim.Boletim = null;
                ValidarBoletim();
                App.Locator.Boletim.BuscarBoletim(Convert.ToInt32(fase.fase));
            };
        }

        /// <summary>
        /// The flag is set before the page is popped, so Dashboard can see that the return came
        /// from this button. The pop is not animated.
        /// </summary>
        private void Voltar_Clicked(object sender, EventArgs e) {
            Dashboard.VoltarClicked = true;
            Navigation.PopModalAsync(false);

        }

        /// <summary>
        /// Applies shared resource styles and platform sizes, then starts the phase 1 load. It must
        /// run after InitializeComponent, since it touches the named controls.
        /// </summary>
        public void CarregarCSS() {
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            // The back icon file name includes the school's style value, so a value of 2 gives
            // "voltar2.png".
            btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";

            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            lblAluno.Style = (Style)Application.Current.Resources["labelStyle"];

            // Android gets 30-unit header buttons and a 60-unit filter stack. iOS uses 20 for all
            // of them. Other platforms keep their XAML sizes.
            switch(Device.RuntimePlatform)
            {
                case Device.Android:
                    stkMenu.HeightRequest = 30;
                    stkMenu.WidthRequest = 30;
                    stkFiltro.HeightRequest = 60;
                    stkFiltro.WidthRequest = 60;
                    btnCabecalho.HeightRequest = 30;
                    btnCabecalho.WidthRequest = 30;
                    btnFiltro.HeightRequest = 30;
                    btnFiltro.WidthRequest = 30;
                    break;
                case Device.iOS:
                    stkMenu.HeightRequest = 20;
                    stkMenu.WidthRequest = 20;
                    stkFiltro.HeightRequest = 20;
                    stkFiltro.WidthRequest = 20;
                    btnCabecalho.HeightRequest = 20;
                    btnCabecalho.WidthRequest = 20;
                    btnFiltro.HeightRequest = 20;
                    btnFiltro.WidthRequest = 20;
                    break;
            }

            // The request is sent first and polling starts after it. If the result is already set
            // when ValidarBoletim runs, the table is drawn without any delay.
            App.Locator.Boletim.BuscarBoletim(1);
            ValidarBoletim();
        }

        /// <summary>
        /// Retries every 1000 ms for as long as Boletim stays null, with no limit. Each call
        /// returns at its await, so repeated retries do not deepen the call stack.
        /// </summary>
        public async void ValidarBoletim()
        {
            if(App.Locator.Boletim.Boletim == null)
            {
                await Task.Delay(1000);
                ValidarBoletim();
            }
            else
            {
                CarregarBoletim();
            }
            
        }

        /// <summary>
        /// Builds the grid. Column 0 is star-sized for discipline names, and each header in Valores
        /// adds a 40-wide column. Row 0 holds the headers, and each discipline adds a 20-high row.
        /// For example, with 3 headers the columns are 0 to 3, and a discipline with two values
        /// fills columns 1 and 2 of its row.
        /// </summary>
        public void CarregarBoletim()
        {
            // Removes the previous table, so switching phase replaces the grid instead of stacking
            // a second one.
            stkDisciplinas.Children.Clear();
            var gridBoletim = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 20,
                ColumnSpacing = 5
            };
            gridBoletim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            gridBoletim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var stkSpaceDisciplinas = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var lblDisciplinas = new Label
            {
                Text = "Disciplinas",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelStyle"]
            };
            stkSpaceDisciplinas.Children.Add(lblDisciplinas);
            gridBoletim.Children.Add(stkSpaceDisciplinas, 0, 0);
            foreach(var item in App.Locator.Boletim.Valores)
            {
                gridBoletim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                var stkSpaceValores = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                var lblValores = new Label {
                    Text = item.componente,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)Application.Current.Resources["labelStyle"]
                };
                stkSpaceValores.Children.Add(lblValores);
                // The column was just added, so Count - 1 is its index. The first header therefore
                // lands in column 1, next to the name column.
                gridBoletim.Children.Add(stkSpaceValores, gridBoletim.ColumnDefinitions.Count - 1, 0);
            }

            foreach(var item in App.Locator.Boletim.DisciplinaBoletim)
            {
                gridBoletim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                var stkSpaceDescricao = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.Start };
                var lblDescricao = new Label
                {
                    Text = item.descricao,
                    BackgroundColor = Color.Transparent,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["labelStyle"]
                };
                stkSpaceDescricao.Children.Add(lblDescricao);
                // The row was just added, so Count - 1 places this discipline in its own new row
                // below the headers.
                gridBoletim.Children.Add(stkSpaceDescricao, 0, gridBoletim.RowDefinitions.Count - 1);
                // Starts at 1 so each value lines up under the header in the same position of
                // Valores.
                var coluna = 1;
                foreach (var nota in item.valores)
                {
                    var stkSpaceValor = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.Start };
                    var lblValor = new Label
                    {
                        Text = nota.valor,
                        BackgroundColor = Color.Transparent,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.Center,
                        Style = (Style)Application.Current.Resources["labelStyle"]
                    };
                    stkSpaceValor.Children.Add(lblValor);
                    gridBoletim.Children.Add(stkSpaceValor, coluna, gridBoletim.RowDefinitions.Count - 1);
                    coluna++;
                }
                
            }

            stkDisciplinas.Children.Add(gridBoletim);
            // Closes the loading dialog only after the table has been added to the page.
            UserDialogs.Instance.HideLoading();
        }

    }
}
