/*
 * Builds the lessons page from App.Locator.Aulas: the constructor clears the view model's Aulas
 * and checks the connection, then CarregarCSS applies the theme, asks the view model for the day
 * and starts ValidarAulas. ValidarAulas polls until Aulas is set again, and CarregarAulas then
 * turns each day's lessons and virtual-room items into tappable boxes made by CriarLinha. The view
 * model is shared through the locator, so clearing Aulas before the request is what keeps a list
 * from an earlier visit from being drawn.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.ViewsModel;
using Xamarin.Forms;

namespace JaldeRia.Views
{
    /// <summary>
    /// Lessons and virtual-room contents of the selected student: the latest day when no date is
    /// given, otherwise that day. A lesson opens AulasDetalhes; a virtual-room item opens its page.
    /// </summary>
    public partial class Aulas : ContentPage
    {
        /// <summary>
        /// The day to request, kept from the constructor until CarregarCSS passes it to
        /// BuscarAulas.
        /// </summary>
        readonly DateTime? _data;

        /// <summary>
        /// Forwards null, so the view model is asked without a day.
        /// </summary>
        public Aulas() : this(null)
        {
        }

        public Aulas(DateTime? data)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _data = data;
            BindingContext = App.Locator.Aulas;
            // Cleared so ValidarAulas waits for this load instead of drawing an earlier one.
            App.Locator.Aulas.Aulas = null;

            // Gives the header 10 units of top padding on iOS and 0 on every other platform.
            stkCabecalho.Padding = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 10 : 0, 0, 0);

            // Dashboard.AlunoSelecionado must be set before this page is built, since its nome and
            // foto are read here.
            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            // ValidarInternet stores its result in LoginStatus.ErroConexao, which is read right
            // after; when offline, only the alert is shown and nothing is requested, so the page
            // stays empty.
            DependencyService.Get<IConnection>().ValidarInternet();
            if (LoginStatus.ErroConexao)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                CarregarCSS();
            }
        }

        /// <summary>
        /// Sets Dashboard's static VoltarClicked flag, then closes this modal page without
        /// animation.
        /// </summary>
        private void Voltar_Clicked(object sender, EventArgs e)
        {
            Dashboard.VoltarClicked = true;
            Navigation.PopModalAsync(false);
        }

        public void CarregarCSS()
        {
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            lblAluno.Style = (Style)Application.Current.Resources["labelStyle"];
            // Needs a signed-in Login.UsuarioLocal; with estiloCSSEscola 2, for example, the back
            // button shows voltar2.png.
            btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

            // Platforms other than Android and iOS keep their existing sizes.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    stkMenu.HeightRequest = 30; stkMenu.WidthRequest = 30;
                    btnCabecalho.HeightRequest = 30; btnCabecalho.WidthRequest = 30;
                    break;
                case Device.iOS:
                    stkMenu.HeightRequest = 20; stkMenu.WidthRequest = 20;
                    btnCabecalho.HeightRequest = 20; btnCabecalho.WidthRequest = 20;
                    break;
            }

            // The request is made before polling starts, and ValidarAulas sees null until the view
            // model sets Aulas.
            App.Locator.Aulas.BuscarAulas(_data);
            ValidarAulas();
        }

        /// <summary>
        /// Checks once per second until the view model has the lessons, then draws them.
        /// </summary>
        public async void ValidarAulas()
        {
            // Each pass returns at its await, so the repeated calls don't deepen the stack, and
            // polling goes on for as long as Aulas stays null.
            if (App.Locator.Aulas.Aulas == null)
            {
                await Task.Delay(1000);
                ValidarAulas();
            }
            else
            {
                CarregarAulas();
            }
        }

        public void CarregarAulas()
        {
            // Cleared first so that a second draw replaces the rows instead of adding to them.
            stkAulas.Children.Clear();
            foreach (ListaAulasModel dia in App.Locator.Aulas.Aulas)
            {
                if (dia.SVC == null)
                    continue;
                foreach (SalaVirtualConteudoModel svc in dia.SVC)
                {
                    // Entries without a subject are the server's "nothing found" placeholders.
                    if (svc.aulas != null)
                    {
                        foreach (AulaModel aula in svc.aulas)
                        {
                            if (aula.disciplina == null)
                                continue;
                            // Copied per lesson so each tap handler passes its own day to
                            // AulasDetalhes; the row shows it as day/month/year.
                            DateTime dataAula = dia.Data;
                            stkAulas.Children.Add(CriarLinha("Aula do Dia", aula.disciplina, dataAula.ToString("dd/MM/yyyy"), "opcaoAULStyle",
                                () => Navigation.PushModalAsync(new AulasDetalhes(aula.disciplina, aula.tarefa, aula.conteudo, dataAula), false)));
                        }
                    }
                    if (svc.salaVirtual != null)
                    {
                        foreach (SalaVirtualModel sala in svc.salaVirtual)
                        {
                            if (sala.nomeDisciplina == null)
                                continue;
                            // The prazo text is shown as sent, after "Prazo: ", and a tap opens
                            // the item's url in ComunicadosDetalhes titled Sala Virtual.
                            stkAulas.Children.Add(CriarLinha("Sala Virtual", sala.nomeDisciplina, "Prazo: " + sala.prazo, "opcaoCOMStyle",
                                () => Navigation.PushModalAsync(new ComunicadosDetalhes(sala.url, "Sala Virtual"), false)));
                        }
                    }
                }
            }

            // No rows means every day was empty or held only placeholder entries, so a single
            // message label is shown instead.
            if (stkAulas.Children.Count == 0)
            {
                stkAulas.Children.Add(new Label { Text = "Nenhuma aula encontrada.", Style = (Style)Application.Current.Resources["labelStyle"] });
            }
            // The loading dialog is hidden in both cases, after the rows or the message are in
            // place.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// One tappable box: a coloured title, the subject and a detail line.
        /// </summary>
        View CriarLinha(string titulo, string disciplina, string detalhe, string corTitulo, Action aoTocar)
        {
            // The corTitulo key must name a resource that holds a hex colour: opcaoAULStyle for
            // lessons and opcaoCOMStyle for virtual-room items.
            var frame = new Frame
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString()),
                CornerRadius = 10f,
                HasShadow = false,
                Padding = new Thickness(10),
                Content = new StackLayout
                {
                    Spacing = 2,
                    Children =
                    {
                        new Label { Text = titulo, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex(Application.Current.Resources[corTitulo].ToString()), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                        new Label { Text = disciplina, Style = (Style)Application.Current.Resources["labelStyle"], FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                        new Label { Text = detalhe, Style = (Style)Application.Current.Resources["labelStyle"], FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) },
                    }
                }
            };
            // The whole frame is the tap target, and aoTocar runs on every tap.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => aoTocar();
            frame.GestureRecognizers.Add(tap);
            return frame;
        }
    }
}
