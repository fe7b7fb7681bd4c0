/*
 * Drives the login screen: LoginCommand checks connectivity and the username and password fields,
 * authenticates against the chosen school, stores the session locally and opens the dashboard.
 * BuscarColegio loads the school's data, caches it in the local database and sets Estilo, while
 * BuscarCSS waits for Estilo to become non-zero before loading the layout CSS, so the two methods
 * share Estilo as their signal. The command reads LoginStatus.ErroConexao right after calling the
 * platform IConnection service and checks it before any field.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using JaldeRia.Interfaces;
using JaldeRia.API;
using JaldeRia.Models;
using System.Threading.Tasks;
using JaldeRia.Data;
using Acr.UserDialogs;
using JaldeRia.Views;
using JaldeRia.Views.Menu;

namespace JaldeRia.ViewsModel
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        string _usuario;
        string _senha;
        string _colegio;
        string _colegiologotipo;
        /// <summary>
        /// BuscarCSS treats zero, the int default, as a style that has not been loaded yet.
        /// </summary>
        int _estilo;
        string _logotipo;

        public string Usuario
        {
            get { return _usuario; }
            set { _usuario = value; }
        }

        public string Senha
        {
            get { return _senha; }
            set { _senha = value; }
        }

        public string Colegio
        {
            get { return _colegio; }
            set { _colegio = value; }
        }

        public string ColegioLogotipo
        {
            get { return _colegiologotipo; }
            set { _colegiologotipo = value; }
        }

        public int Estilo
        {
            get { return _estilo; }
            set { _estilo = value; }
        }

        public string Logotipo
        {
            // Computed from ColegioLogotipo on every read. Example: ColegioLogotipo "abc" gives
            // the logo access URL followed by back_abc.png.
            get { return APIInformation.UrlAcessoLogotipo + "back_" + ColegioLogotipo + ".png"; }
            set { _logotipo = value; }
        }

        public ICommand LoginCommand { get; set; }
        public LoginViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            LoginCommand = new Command(async () =>
            {                
                // Valida Conexão com a Internet
                DependencyService.Get<JaldeRia.Interfaces.IConnection>().ValidarInternet();

                // Read right after ValidarInternet, so the connectivity result decides this branch
                // before the username or password is checked.
                if (LoginStatus.ErroConexao)
                {
                    UserDialogs.Instance.Alert("Verifique sua conexão com a Internet.", "Oops...", "OK");
                }
                else if (Usuario == "" || Usuario == null)
                {
                    UserDialogs.Instance.Alert("Informe o usuário.", "Oops...", "OK");
                }
                else if (Senha == "" || Senha == null)
                {
                    UserDialogs.Instance.Alert("Informe a senha.", "Oops...", "OK");
                }
                else
                {
                    try
                    {
                        // The spinner opened here is hidden on each failure path; on success the
                        // main page is replaced and HideLoading is not called.
                        UserDialogs.Instance.ShowLoading("", null);
                        LoginModel login = await _apiLogin.Login(Colegio, Usuario, Senha);
                        if (login.autenticado)
                        {
                            // Adiciona escola, logotipo e usuario no login
                            login.login = Usuario;
                            login.escola = Colegio;
                            login.logotipoEscola = Logotipo;
                            login.estiloCSSEscola = Estilo;
                            // An empty or missing player id is stored as an empty string, so the
                            // saved user never holds null in that field.
                            if (string.IsNullOrEmpty(App.playID))
                            {
                                login.playerID = string.Empty;
                            }
                            else
                            {
                                login.playerID = App.playID;
                            }
                            // The static session is set before anything else runs, because other
                            // view models read its token and school for every API call.
                            Login.UsuarioLocal = login;
                            if (login != null)
                            {
                                Database db = new Database();
                                db.SaveUser(login);
                            }


                                // Cleared only after a successful login, so a failed attempt keeps
                                // what the user typed.
                                Usuario = "";
                            Senha = "";

                            // Levar para o MasterPage
                            Application.Current.MainPage = new MasterPage("Dashboard");
                            return;
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Alert("Erro ao autenticar o usuário. Verifique o seu login!", "Oops...", "OK");
                        }
                    }
                    catch (Exception e)
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert(e.Message, "Oops...", "OK");
                    }
                }
            });
        }
        /// <summary>
        /// Polls by calling itself once a second until Estilo is non-zero, for example after
        /// BuscarColegio sets it, then loads the layout CSS; being async void, the caller sees
        /// neither its completion nor its errors.
        /// </summary>
        public async void BuscarCSS()
        {
            // Aguarda a finalização da busca do layout
            if (Estilo == 0)
            {
                await Task.Delay(1000);
                BuscarCSS();
            }
            else
            {
                await new LayoutCSS().BuscarLayoutCSS();
            }
        }
        public async void BuscarColegio()
        {
            try
            {
                // Reads the school through App.Locator.Login, and Estilo is written there too,
                // rather than through this instance directly.
                ColegioModel colegio = await _apiColegio.BuscarInformacaoColegio(App.Locator.Login.Colegio);

                Database db = new Database();
                //Grava colegio buscar e no DB
                if (db.GetColegio() == null)
                {
                    db.SaveColegio(colegio);
                }
                else
                {
                    db.UpdateColegio(colegio);
                }

                // Once this value is non-zero, a pending BuscarCSS poll stops and loads the CSS as
                // well.
                App.Locator.Login.Estilo = colegio.estilo;
                await new LayoutCSS().BuscarLayoutCSS();
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message, "Oops...", "OK");
            }
        }
        //Init API
        APILogin _apiLogin = new APILogin();
        APIColegio _apiColegio = new APIColegio();
        APIChat _apiChat = new APIChat();
    }
}
