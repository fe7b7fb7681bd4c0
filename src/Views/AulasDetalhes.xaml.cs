using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views
{
    public partial class AulasDetalhes : ContentPage
    {

        /// <summary>
        /// Initializes a new instance of the AulasDetalhes class.
        /// </summary>
        public AulasDetalhes(string _title, string _tarefa, string _conteudo, DateTime _data)
        {
            InitializeComponent();
            int topPadding;
            String dia, mes;

            if (Device.RuntimePlatform == Device.iOS)
                topPadding = 10;
            else
                topPadding = 0;

            stkCabecalho.Padding = new Thickness(0, topPadding, 0, 0);

            lblCabecalho.Text = _title;
            // Pads day and month to two digits by hand, e.g. 5 March 2024 gives "05/03/2024"
            // whatever the device culture.
            dia = _data.Day.ToString().Length == 1 ? "0" + _data.Day.ToString() : _data.Day.ToString();
            mes = _data.Month.ToString().Length == 1 ? "0" + _data.Month.ToString() : _data.Month.ToString();
            lblData.Text = dia + "/" + mes + "/" + _data.Year.ToString();

            //Caso já exista uma tarefa anterior, demonsto esta tarefa, caso não demonsto 'Não consta!'
            lblTituloTarefa.Text = "Tarefa de casa:";
            // Null and empty both show "Não consta!"; the "Tarefa de casa: " prefix is stripped
            // because the title label already says it.
            if (!String.IsNullOrEmpty(_tarefa))
                lblTarefa.Text = _tarefa.Replace("Tarefa de casa: ", String.Empty);
            else
                lblTarefa.Text = "Não consta!";

            //Caso já exista um conteudo anterior, demonsto este conteudo, caso não demonsto 'Não consta!'
            lblTituloConteudo.Text = "Conteúdo:";
            if (!String.IsNullOrEmpty(_conteudo))
                lblConteudo.Text = _conteudo;
            else
                lblConteudo.Text = "Não consta!";

            // Runs after the labels are filled, so colours and styles are set on the final
            // content.
            CarregarCSS();
        }

        /// <summary>
        /// Função para voltar para a página anterior.
        /// </summary>
        private void Voltar_Clicked(object sender, System.EventArgs e)
        {
            this.Navigation.PopModalAsync(false);
        }

        /// <summary>
        /// Carrega o CSS da tela.
        /// </summary>
        public void CarregarCSS()
        {
            //Carrega CSS da página
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            // The date and the texts take the title style, as the header does.
            lblData.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            lblConteudo.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            lblTarefa.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            _frameAulas.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
            lblTituloTarefa.TextColor = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString());
            lblTituloConteudo.TextColor = Color.FromHex(Application.Current.Resources["opcaoOCOStyle"].ToString());
            // The back icon file name carries the school style number, e.g. style 2 loads
            // "voltar2.png"; a matching image must ship for each style.
            btnCabecalho.Image = new FileImageSource { File = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png" };
            // Only Android and iOS get sizes; any other platform keeps the XAML sizes.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    btnCabecalho.HeightRequest = 30; btnCabecalho.WidthRequest = 30;
                    stkVoltar.HeightRequest = 30; stkVoltar.WidthRequest = 30;
                    break;
                case Device.iOS:
                    btnCabecalho.HeightRequest = 20; btnCabecalho.WidthRequest = 20;
                    stkVoltar.HeightRequest = 20; stkVoltar.WidthRequest = 20;
                    break;
            }
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());
        }
    }
}
