/*
 * Builds the partial-grades page from App.Locator.Notas: the constructor clears DisciplinaNotas
 * and checks the connection, then CarregarCSS applies the theme, starts ValidarNotas and requests
 * the current term. Once DisciplinaNotas is set, CarregarTrimestres draws a button per term with
 * the current one highlighted, and CarregarNotas draws an accordion of subjects. A term button
 * repeats the cycle: it records the term in _fase, clears the subjects, restarts polling and
 * requests that term, so the buttons and the grades are rebuilt together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JaldeRia.Elements;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views.Accordion;
using JaldeRia.ViewsModel;
using Xamarin.Forms;

namespace JaldeRia.Views
{
    /// <summary>
    /// Partial grades of the selected student: one button per term and, per subject, an accordion
    /// section whose content is a CellAccordionNotas listing the assessments.
    /// </summary>
    public partial class Notas : ContentPage
    {
        /// <summary>
        /// The term being shown, kept as text so it can be compared with FaseModel.fase; it has to
        /// be numeric text because it goes through Convert.ToInt32.
        /// </summary>
        string _fase = "1";

        public Notas()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = App.Locator.Notas;
            // Cleared so ValidarNotas waits for this load instead of drawing an earlier one.
            App.Locator.Notas.DisciplinaNotas = null;

            // Gives the header 10 units of top padding on iOS and 0 on every other platform.
            stkCabecalho.Padding = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 10 : 0, 0, 0);

            // Dashboard.AlunoSelecionado must be set before this page is built.
            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            // ValidarInternet stores its result in LoginStatus.ErroConexao; when offline, nothing
            // is requested and the page stays empty.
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

            // Term 1 is shown first.
            ValidarNotas();
            App.Locator.Notas.BuscarNotas(Convert.ToInt32(_fase));
        }

        /// <summary>
        /// Checks once per second until the view model has the subjects, then draws the terms and
        /// the grades.
        /// </summary>
        public async void ValidarNotas()
        {
            // Each pass returns at its await, so the repeated calls don't deepen the stack, and
            // polling goes on for as long as DisciplinaNotas stays null.
            if (App.Locator.Notas.DisciplinaNotas == null)
            {
                await Task.Delay(1000);
                ValidarNotas();
            }
            else
            {
                // Both are drawn from the same load, the term buttons first.
                CarregarTrimestres();
                CarregarNotas();
            }
        }

        public void CarregarTrimestres()
        {
            stkTrimestres.Children.Clear();
            // Without a term list the button row stays empty, but the grades are still drawn.
            if (App.Locator.Notas.Trimestres == null)
                return;
            foreach (FaseModel fase in App.Locator.Notas.Trimestres)
            {
                // Only the button whose fase equals _fase gets btnCOMselectedStyle; with _fase
                // "2", for example, the fase "2" button is highlighted and every other button gets
                // btnCOMStyle.
                var btnFase = new Button
                {
                    Text = fase.descricao,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)Application.Current.Resources[fase.fase == _fase ? "btnCOMselectedStyle" : "btnCOMStyle"]
                };
                // Each handler captures its own fase, because the foreach variable is fresh on
                // every iteration.
                btnFase.Clicked += (sender, e) =>
                {
                    // Reset and start polling before asking for the term, as on the report card.
                    _fase = fase.fase;
                    App.Locator.Notas.DisciplinaNotas = null;
                    ValidarNotas();
                    App.Locator.Notas.BuscarNotas(Convert.ToInt32(fase.fase));
                };
                stkTrimestres.Children.Add(btnFase);
            }
        }

        public void CarregarNotas()
        {
            stkNotas.Children.Clear();
            // DisciplinaNotas is non-null here, because only ValidarNotas calls this after its
            // check; an empty list shows the message instead of an empty accordion.
            if (App.Locator.Notas.DisciplinaNotas.Count == 0)
            {
                stkNotas.Children.Add(new Label { Text = "Nenhuma nota encontrada.", Padding = new Thickness(10, 0), Style = (Style)Application.Current.Resources["labelStyle"] });
                return;
            }

            var accordion = new NotasAccordionView(new DataTemplate(typeof(CellAccordionNotas))) { VerticalOptions = LayoutOptions.FillAndExpand };
            // Each section shows the subject and its grade in the header; its only row is the
            // subject itself, drawn by CellAccordionNotas with the list of assessments.
            accordion.Template = new DataTemplate(() =>
            {
                // Each section is built with the accordion's SubTemplate and a reference to the
                // accordion itself.
                var secao = new NotasAccordionSectionView(accordion.SubTemplate, accordion);
                // nameof keeps these binding paths in step with Disciplina's property names.
                secao.SetBinding(NotasAccordionSectionView.TitleMateriaProperty, nameof(Disciplina.descricao));
                secao.SetBinding(NotasAccordionSectionView.TitleNotaProperty, nameof(Disciplina.nota));
                // The section's one-item list is set only when it receives a Disciplina; a null
                // context leaves the previous list in place.
                secao.BindingContextChanged += (sender, e) =>
                {
                    if (secao.BindingContext != null)
                        secao.ItemsSource = new List<object> { secao.BindingContext };
                };
                return secao;
            });
            accordion.ItemsSource = App.Locator.Notas.DisciplinaNotas;
            stkNotas.Children.Add(accordion);
        }
    }
}
