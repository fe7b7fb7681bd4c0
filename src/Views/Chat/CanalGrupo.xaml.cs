/*
 * Shows, as a modal page, the chat groups of a channel for the student selected on the dashboard,
 * and opens a group's messages on tap. The constructor builds the list and bottom menu, stores the
 * channel parameters and checks the connection. CarregarCSS then waits for the app's style
 * resources, applies them and asks the shared App.Locator.CanalGrupo view model to fetch groups.
 * BuscarCanalGrupo polls that view model's Grupos until it is set, then binds the list or closes
 * the page when the list is empty.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Ioc;
using JaldeRia.ViewsModel;
using JaldeRia.Interfaces;
using JaldeRia.Elements;
using JaldeRia.Elements.Chat;
using Acr.UserDialogs;

namespace JaldeRia.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CanalGrupo : ContentPage
    {
        /// <summary>
        /// Built in code rather than XAML; it is added to stkCanalGrupo only once groups arrive, so
        /// an empty result never shows it.
        /// </summary>
        private ListView lstGrupo;
        /// <summary>
        /// Constructor parameters kept so the tap handler can pass them on to Mensagens.
        /// </summary>
        string TipoCanal;
        int IDCanal;
        int IDusuario;
        bool Grupo, Envia;

        //************************ Construtor ***********************
        public CanalGrupo(string _tipo,int _idCanal,bool grupo, bool envia, int idUsuario)
        {
            #region Criar objetos por coding
            //Criar ListView
            lstGrupo =
                new ListView
                {
                    SeparatorColor = Color.Transparent,
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(typeof(CellCanalGrupo)),
                    RowHeight = 70
                };

            //Instanciar objetos para o Menu Inferior
            MenuInferior.menuImage = new MenuInferiorItem("pedagogico" + Login.UsuarioLocal.estiloCSSEscola,
                                                          "financeiro" + Login.UsuarioLocal.estiloCSSEscola,
                                                          "home" + Login.UsuarioLocal.estiloCSSEscola,
                                                          "mensagem" + Login.UsuarioLocal.estiloCSSEscola,
                                                          "transito" + Login.UsuarioLocal.estiloCSSEscola,
                                                          3);
            #endregion

            InitializeComponent();

            #region Configurar action bar
            NavigationPage.SetHasNavigationBar(this, false);
            // The page and lstGrupo bind to the single view model held by the locator, so the
            // "Grupos" binding resolves against it once the list joins the page.
            BindingContext = App.Locator.CanalGrupo;
            TipoCanal = _tipo;
            IDCanal = _idCanal;
            Grupo = grupo;
            Envia = envia;

            IDusuario = idUsuario;
            
            #endregion

            // Requires Dashboard.AlunoSelecionado to be set before this page is created; its name
            // and photo fill the header.
            lblAluno.Text = Dashboard.AlunoSelecionado.nome;
            fotoAluno.Source = Dashboard.AlunoSelecionado.foto;

            //ajustar estilo para iOS
            int _pdTop;
            // iOS gets a 10-unit top padding on the header; every other platform gets none.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _pdTop = 10;
                    break;
                default:
                    _pdTop = 00;
                    break;
            }

            stkCabecalho.Padding = new Thickness(0, _pdTop, 0, 0);

            //  Registrar o Conexao para teste de internet.
            // The result is read through LoginStatus.ErroConexao on the next step, not from a
            // return value.
            DependencyService.Get<IConnection>().ValidarInternet();

            // On a connection error only the alert runs, so styles are not applied and no groups
            // are fetched.
            if (LoginStatus.ErroConexao)
            {
                // Notificar falta de internet
                UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
            }
            else
            {
                //Resetar o ItemSource da lista
                App.Locator.CanalGrupo.Grupos = null;
                CarregarCSS();
            }
        }

        private void Voltar_Clicked(object sender, EventArgs e)
        {
            #region Exibe a tela de Menu Principal
            // Set before popping so the dashboard can tell it was reached through the back button.
            Dashboard.VoltarClicked = true;
            
            Navigation.PopModalAsync(false);
            #endregion
        }
        
        //Carregar estilo da página
        public async void CarregarCSS()
        {
            // Retries every 1000 ms, with no limit, until the application resource dictionary has
            // entries, because every style lookup below reads from it.
            if (Application.Current.Resources.Count == 0)
            {
                await System.Threading.Tasks.Task.Delay(1000);
                CarregarCSS();
            }
            else
            {
                #region Carregar estilo do arquivo CSS
                stkCabecalho.Style = (Style)Application.Current.Resources["menuStackStyle"];
                lblCabecalho.Style = (Style)Application.Current.Resources["labelTituloStyle"];
                boxMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["linhamenuinferiorStyle"].ToString());
                boxMenuInferior.Opacity = 0.33;

                //Atribuir estilo do arquivo CSS para o xaml
                stkMenuInferior.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString());
                #endregion

                #region Carregar imagem do botão voltar do cabeçalho
                //Ajustar imagem da tela de cabecalho da tela conforme a plataforma
                switch (Device.RuntimePlatform)
                {
                    // Android uses a 30x30 back button and iOS 20x20; other platforms keep the
                    // sizes from the XAML.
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
                // The school style suffix selects the image, e.g. suffix "A" gives "voltarA.png";
                // the same suffix names the bottom-menu icons.
                btnCabecalho.Image = "voltar" + Login.UsuarioLocal.estiloCSSEscola + ".png";
                #endregion

                stkPrincipal.BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString());

                // Buscar grupos
                App.Locator.CanalGrupo.BuscarCanalGrupo(TipoCanal,IDCanal, Dashboard.AlunoSelecionado.codigo, Grupo);

                //Carregar conteúdo dos grupos
                BuscarCanalGrupo();
            }
        }

        /// <summary>
        /// Because the constructor resets Grupos to null, this loop waits until the view model
        /// assigns a new list. It checks once a second with no limit. A non-empty list is bound and
        /// gets the tap handler. An empty list hides the loading dialog and closes the page.
        /// </summary>
        public async void BuscarCanalGrupo()
        {
            if (App.Locator.CanalGrupo.Grupos == null)
            {
                await System.Threading.Tasks.Task.Delay(1000);
                BuscarCanalGrupo();
            }
            else
            {
                //Verificar se tem os Itens na Lista
                if (App.Locator.CanalGrupo.Grupos.Count > 0)
                {
                    // Clearing the source and the container first keeps the list from being added
                    // twice to stkCanalGrupo.
                    lstGrupo.ItemsSource = null;
                    stkCanalGrupo.Children.Clear();

                    #region Popular listview usando Bind view em list ItemTemplate="{StaticResource CanalGrupoTemplate}"
                    // A binding rather than a direct assignment, so later replacements of Grupos
                    // on the view model update the list.
                    lstGrupo.SetBinding(ListView.ItemsSourceProperty, "Grupos");
                    stkCanalGrupo.Children.Add(lstGrupo);

                    //Esconder UserDialog
                    UserDialogs.Instance.HideLoading();
                    
                    #endregion

                    #region Eventos Listview
                    //Evento Tap Listview
                    lstGrupo.ItemTapped += (senderlst, args) =>
                    {
                        // Ignores a tap that arrives with no event arguments.
                        if (args == null)
                            return;
                        else
                        {
                            var item = args.Item as Models.Chat.GrupoModel;
                            // Expects every tapped item to be a GrupoModel with idCanal set. The
                            // group's own codes and name are combined with this page's channel
                            // type, flags and user id.
                            Navigation.PushModalAsync(new Views.Chat.Mensagens(item.codigo,item.idCanal.Value,item.idUsuario,TipoCanal, item.Nome,Grupo,Envia, IDusuario), false);
                            // Clearing the selection lets the same row be tapped again after
                            // returning from Mensagens.
                            lstGrupo.SelectedItem = null;
                            
                        }
                    };
                    #endregion
                }
                else
                {
                    //Esconder UserDialog
                    UserDialogs.Instance.HideLoading();

                    //Retorna página de canal
                    await Navigation.PopModalAsync(false);
                }
            }
        }

    }
}
