/*
 * Shows the daily activities for the student selected on the dashboard. Picking a day in the
 * calendar builds a query URL from the logged-in user and that student, then opens it in a detail
 * page. On each appearance the page checks connectivity and, if connected, applies the app's
 * shared styles and per-platform header sizes. Student and user data are read from static members
 * of Dashboard and Login, so they must be set before this page is built.
 */
using System;
using System.Globalization;
using System.Threading;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

namespace JaldeRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CareAtividades
    {
        CultureInfo _culture = new CultureInfo("pt-BR");
        CancellationTokenSource cTokenSource = new CancellationTokenSource();
        public CareAtividades()
        {
            InitializeComponent();

            // iOS gets 15 units of top padding on the header, and other platforms get none.
            int iOSPadding = 0;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS: iOSPadding = 15; break;
                default: iOSPadding = 0; break;
            }
            stkCabecalho.Padding = new Thickness(0, iOSPadding, 0, 0);
            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            calendarDatas.DateClicked += (sender, e) =>
            {
                UserDialogs.Instance.ShowLoading("");
                // The time part is dropped so only the calendar day goes into the query.
                DateTime data = Convert.ToDateTime(calendarDatas.SelectedDate).Date;
                // The date is appended as year-month-day with no zero padding, so a single-digit
                // month or day is written with one digit.
                string url = API.APIInformation.UrlCareAtividades + "escola=" + Login.UsuarioLocal.escola + "&etapa=" + Dashboard.AlunoSelecionado.etapa + "&curso=" + Dashboard.AlunoSelecionado.curso + "&mat=" + Dashboard.AlunoSelecionado.curso + "&turma=" + Dashboard.AlunoSelecionado.turma + "&req=0&aluno=" + Login.UsuarioLocal.login + "&data=" + data.Year + "-" + data.Month + "-" + data.Day;
                // Clears the calendar selection before the detail page opens.
                calendarDatas.SelectedDate = null;
                // The push is not awaited, so the loading indicator is hidden as soon as
                // navigation starts.
                Navigation.PushModalAsync(new ComunicadosDetalhes(url, "Atividades do Dia"), false);
                UserDialogs.Instance.HideLoading();
            };
        }

        private void Voltar_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The connection check runs before ErroConexao is read; when that flag is true, an
            // alert is shown and styling is skipped.
            DependencyService.Get<Interfaces.IConnection>().ValidarInternet();
            //verifica se existe conexão com internet
            if (ViewsModel.LoginStatus.ErroConexao == true)
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                CarregarCSS();
            }
        }

        public void CarregarCSS()
        {
            UserDialogs.Instance.ShowLoading("");
            stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
            lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
            lblAluno.Style = (Style)Application.Current.Resources["labelStyle"];
            // The back button image name is "voltar" followed by the school's style code and
            // ".png".
            btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola + ".png";
            stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

            // Only Android and iOS set sizes, and other platforms keep the layout's defaults.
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
            UserDialogs.Instance.HideLoading();
        }
    }
}
