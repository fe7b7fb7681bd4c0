/*
 * Shows one chat conversation and lets the user send messages in it. The constructor stores the
 * conversation's destination in _mensagemInfo and wires the send button. Each time the page
 * appears, it clears the list, applies styles once the app resources exist, and asks the shared
 * view model App.Locator.CanalMensagem to fetch messages. Fetching and drawing are decoupled: the
 * view model fills its Mensagens list, and BuscarMensagens polls that list every second until it
 * is non-null, then rebuilds the message bubbles and scrolls to the bottom. Sending takes the same
 * path after GravarMensagem, nulling the list first so the poll waits for fresh data.
 */
using Acr.UserDialogs;
using Plugin.ExternalMaps;
using JaldeRia.Elements;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Models.Chat;
using JaldeRia.ViewsModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mensagens : ContentPage
    {
        /// <summary>
        /// Destination of this conversation as passed to the constructor; the send handler and
        /// OnAppearing take their request arguments from it.
        /// </summary>
        public MensagemInfoModel _mensagemInfo;

        public bool CancelTouchInView = true;

        public Mensagens(int codigoDestino, int idCanal, int idUsuarioDestino, string tipo, string NomeDestino, bool grupoDestino, bool envia, int idUsuario)
        {
            InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
            // The binding context is the shared view model instance, the same object whose
            // Mensagens list BuscarMensagens polls.
            BindingContext = App.Locator.CanalMensagem;

            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            // When envia is false, the text box and the send button stay disabled, so the
            // conversation can only be read.
            btnMensagem.IsEnabled = envia;
            txtMensagem.IsEnabled = envia;

            // iOS gets 10 points of top padding on the header; other platforms get none.
            int _espaco;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _espaco = 10;
                    break;

                default:
                    _espaco = 0;
                    break;
            }

            stkCabecalho.Padding = new Thickness(0, _espaco, 0, 0);

            stkMensagens.Children.Clear();
            lblCabecalho.Text = NomeDestino;

            _mensagemInfo = new MensagemInfoModel
            {
                codigoDestino = codigoDestino,
                idCanal = idCanal,
                idUsuarioDestino = idUsuarioDestino,
                tipo = tipo,
                NomeDestino = NomeDestino,
                GrupoDestino = grupoDestino,
                idUsuarioOrigem = idUsuario,
                Envia = envia
            };

            // Empty or null text is ignored. The refetch below uses the constructor arguments
            // captured by this lambda, while the send uses _mensagemInfo, so changes to that
            // public field after construction reach only the send.
            btnMensagem.Clicked += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(txtMensagem.Text))
                {
                    // The loading dialog is hidden at the end of BuscarMensagens, or by the view
                    // model when the send fails.
                    UserDialogs.Instance.ShowLoading("");
                    App.Locator.CanalMensagem.GravarMensagem(_mensagemInfo.codigoDestino, 
                        _mensagemInfo.idCanal, 
                        _mensagemInfo.idUsuarioOrigem, 
                        _mensagemInfo.idUsuarioDestino, 
                        _mensagemInfo.tipo,
                        txtMensagem.Text,
                        _mensagemInfo.GrupoDestino, 
                        Dashboard.AlunoSelecionado.turma);

                    // Clearing the list before RefreshMensagens makes its poll wait for the
                    // refetched list instead of redrawing the old one at once.
                    App.Locator.CanalMensagem.Mensagens = null;

                    txtMensagem.Text = "";

                    RefreshMensagens(codigoDestino, idCanal, idUsuarioDestino, tipo, grupoDestino);
                }
            };

            // Focus and unfocus both scroll to the bottom; outside iOS this happens after a
            // one-second wait, and on iOS the flag has no effect.
            txtMensagem.Focused += (sender, e) => { ScrollPosicao(true); };
            txtMensagem.Unfocused += (sender, e) => { ScrollPosicao(true); };
        }

        #region --> Eventos
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // LoginStatus.ErroConexao is read right after ValidarInternet. When it is set, the
            // page shows an alert and returns before the loading dialog, so no fetch or poll
            // starts.
            DependencyService.Get<IConnection>().ValidarInternet();
            if (LoginStatus.ErroConexao) 
            {
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                return;
            }

            UserDialogs.Instance.ShowLoading("");

            // The list is nulled before CarregarCSS runs because CarregarCSS may call
            // BuscarMensagens synchronously. That poll must see null so it waits for the fetch
            // started below instead of drawing the previous list.
            stkMensagens.Children.Clear();
            App.Locator.CanalMensagem.Mensagens = null;

            CarregarCSS();

            App.Locator.CanalMensagem.BuscarMensagens(_mensagemInfo.codigoDestino,
                _mensagemInfo.idCanal,
                _mensagemInfo.idUsuarioDestino,
                _mensagemInfo.tipo,
                _mensagemInfo.GrupoDestino);
        }

        /// <summary>
        /// Closes the page as a modal without animation; the returned task is not awaited.
        /// </summary>
        private void Voltar_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }
        #endregion

        #region --> Métodos
        /// <summary>
        /// Retries every second, with no limit, while App.Current.Resources is empty, and only then
        /// applies header styles and icons and starts the polling render. Header button sizes are
        /// 30 on Android and 20 on iOS; other platforms keep their defaults.
        /// </summary>
        public async void CarregarCSS()
        {
            if (App.Current.Resources.Count == 0)
            {
                await Task.Delay(1000);
                this.CarregarCSS();
            }
            else
            {
                stkCabecalho.Style = (Style)App.Current.Resources["menuStackStyle"];
                lblCabecalho.Style = (Style)App.Current.Resources["labelTituloStyle"];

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

                // The icon file name carries the school style value, so a value of 2 gives
                // voltar2.png here and enviar2.png for the send button.
                btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";

                // The backgroundAppStyle resource is read as a string and parsed with
                // Color.FromHex, so it must hold hex color text.
                stkPrincipal.BackgroundColor = Color.FromHex(App.Current.Resources["backgroundAppStyle"].ToString());

                btnMensagem.Image = "enviar" + Login.UsuarioLocal.estiloCSSEscola.ToString() + ".png";

                BuscarMensagens();
            }
        }

        /// <summary>
        /// Waits one second, asks the view model to refetch, then starts the poll that redraws once
        /// Mensagens is filled again.
        /// </summary>
        public async void RefreshMensagens(int codigoDestino, int idCanal, int idUsuarioDestino, string tipo, bool grupoDestino)
        {
            await Task.Delay(1000);
            App.Locator.CanalMensagem.BuscarMensagens(codigoDestino, idCanal, idUsuarioDestino, tipo, grupoDestino);

            BuscarMensagens();
        }

        public async void BuscarMensagens()
        {
            // Polls every second until the view model's Mensagens is non-null, and only then
            // renders. The callers set Mensagens to null before fetching, so the poll waits for
            // the fresh list. If it never gets filled, this keeps polling; a failed load only
            // hides the loading dialog.
            if (App.Locator.CanalMensagem.Mensagens == null)
            {
                await Task.Delay(1000);
                BuscarMensagens();
            }
            else
            {
                // Primeiro limpa a lista
                stkMensagens.Children.Clear();

                // Starts at DateTime's default value, so the first shown message normally gets a
                // date header. After that, a header is added whenever a message's calendar day
                // differs from the last header's day, so an unsorted list can show the same day
                // more than once.
                DateTime dataAnterior = new DateTime();

                Xamarin.Forms.Frame _frameMsgTela;
                string _dia, _mes, _hora, _min;

                foreach (MensagemModel item in App.Locator.CanalMensagem.Mensagens)
                {
                    // Items with null text are skipped entirely, including any date header they
                    // would have started.
                    if (item.mensagem != null)
                    {
                        Xamarin.Forms.StackLayout _msgStack = new StackLayout();

                        Label _lblData;
                        Label _lblComMsg;
                        StackLayout _stkMsg;

                        if (dataAnterior.Date.ToString("yyyy-MM-dd") != item.dataHora.Date.ToString("yyyy-MM-dd"))
                        {
                            var _StackData = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };

                            // The header text is not zero-padded, so day 5 of month 3 gives 5-3-
                            // followed by the year; today's date is replaced by Hoje below.
                            _lblData = new Label
                            {
                                Text = item.dataHora.Day + "-" + item.dataHora.Month + "-" + item.dataHora.Year,
                                TextColor = Color.Black,
                                FontSize = 12,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.Start,
                            };

                            dataAnterior = item.dataHora;
                            if (dataAnterior.Day == DateTime.Today.Day && dataAnterior.Month == DateTime.Today.Month && dataAnterior.Year == DateTime.Today.Year)
                            {
                                _lblData.Text = "Hoje";
                            }

                            _StackData.Children.Add(_lblData);

                            stkMensagens.Children.Add(_StackData);
                        }

                        // Agora monta a mensagem
                        if (item.de_idUsuario == 0 || item.codigoOrigem == Login.UsuarioLocal.login)
                        {
                            // Own messages are those with de_idUsuario 0 or codigoOrigem equal to
                            // the login. They align right with a 50-point left margin, and others
                            // align left.
                            _stkMsg = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Padding = new Thickness(50, 0, 5, 5) };

                            _frameMsgTela = new Frame { BackgroundColor = Color.FromHex(App.Current.Resources["boxcomunicadosStyle"].ToString()), HasShadow = false, VerticalOptions = LayoutOptions.Fill, Padding = new Thickness(5, 5, 5, 5) };
                        }
                        else
                        {
                            // Messages from others sit at the left with a 50-point right margin,
                            // on a fixed light gray frame at 0.84 opacity.
                            _stkMsg = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, Padding = new Thickness(5, 0, 50, 5) };

                            _frameMsgTela = new Frame { BackgroundColor = Color.FromHex("E6E6E6"), Opacity = 0.84, HasShadow = false, VerticalOptions = LayoutOptions.Fill, Padding = new Thickness(5, 5, 5, 5) };
                        }

                        StackLayout _cabecalho = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };

                        // Pads each part to two digits: day 7 becomes 07 and minute 5 becomes 05,
                        // while 12 stays 12. The label thus reads the sender's name, two spaces,
                        // then dd-MM-yyyy HH:mm.
                        if (item.dataHora.Day.ToString().Length >= 2) _dia = item.dataHora.Day.ToString(); else { _dia = "0" + item.dataHora.Day.ToString(); }
                        if (item.dataHora.Month.ToString().Length >= 2) _mes = item.dataHora.Month.ToString(); else { _mes = "0" + item.dataHora.Month.ToString(); }
                        if (item.dataHora.Hour.ToString().Length >= 2) _hora = item.dataHora.Hour.ToString(); else { _hora = "0" + item.dataHora.Hour.ToString(); }
                        if (item.dataHora.Minute.ToString().Length >= 2) _min = item.dataHora.Minute.ToString(); else { _min = "0" + item.dataHora.Minute.ToString(); }

                        Label _lblNome = new Label
                        {
                            Text = item.de_nome + "  " + _dia + "-" + _mes + "-" + item.dataHora.Year + " " + _hora + ":" + _min,
                            TextColor = Color.Gray,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 10,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                        };

                        _cabecalho.Children.Add(_lblNome);

                        /// Primeiro, vai para um StackLayout
                        StackLayout _stkComMsg = new StackLayout { Orientation = StackOrientation.Horizontal };

                        _lblComMsg = new Label
                        {
                            Text = item.mensagem,
                            TextColor = Color.FromHex("4D4D4D"),
                            FontSize = 14,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.End
                        };

                        _stkComMsg.Children.Add(_lblComMsg);

                        // The message text goes first and the sender and time line under it, both
                        // inside the vertical stack that becomes the frame's content.
                        _msgStack.Children.Add(_stkComMsg);
                        _msgStack.Children.Add(_cabecalho);

                        /// Agora o StackLayout com a mensagem e o nome de quem enviou vão para o Frame
                        _frameMsgTela.Content = _msgStack;

                        /// Por último, insere o Frame, para mostrar a mensagem, em outro StackLayout, que vai ser inserido na tela
                        _stkMsg.Children.Add(_frameMsgTela);

                        // Agora insere na tela de mensagens
                        stkMensagens.Children.Add(_stkMsg);
                    }
                }

                // The filled stack is set as the scroll view's content again, then the view
                // scrolls to the end and hides the loading dialog shown by OnAppearing or the send
                // handler.
                scrolMsg.Content = stkMensagens;

                ScrollPosicao(false);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// On iOS it scrolls only when the content is taller than the view, and then to exactly the
        /// bottom: content 1500 tall in a 600-high view scrolls to 900. Elsewhere it targets the
        /// full content height, waits one second first when delay is true, and runs the scroll on
        /// the main thread.
        /// </summary>
        public async void ScrollPosicao(bool delay)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (scrolMsg.ContentSize.Height > scrolMsg.Height)
                    await scrolMsg.ScrollToAsync(0, scrolMsg.ContentSize.Height - scrolMsg.Height, false);
            }
            else
            {
                if (delay)
                {
                    await Task.Delay(1000);

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await scrolMsg.ScrollToAsync(0, scrolMsg.ContentSize.Height, false);
                    });
                }
                else
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await scrolMsg.ScrollToAsync(0, scrolMsg.ContentSize.Height, false);
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds the conversation parameters given to the constructor: the current user's id as
        /// origin, the destination's codes, name and group flag, and whether sending is enabled.
        /// </summary>
        public class MensagemInfoModel
        {
            public int codigoDestino { get; set; }
            public int idCanal { get; set; }
            public int idUsuarioOrigem { get; set; }
            public int idUsuarioDestino { get; set; }
            public string tipo { get; set; }
            public string NomeDestino { get; set; }
            public bool GrupoDestino { get; set; }
            public bool Envia { get; set; }
        }
    }
}
