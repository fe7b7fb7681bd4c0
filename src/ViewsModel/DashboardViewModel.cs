using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// Students, timeline and accesses of the home screen. The page polls these properties until
    /// they are set, so each fetch fills its property and failures leave it as it was.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        APIAluno _apiAluno = new APIAluno();
        APIComunicados _apiComunicados = new APIComunicados();
        APIOneSignal _apiOneSignal = new APIOneSignal();

        ObservableCollection<AlunoModel> _carouselViews;
        List<ListaComunicadosModel> _listaComunicados;
        List<AcessoModel> _listaAcessos;

        public DashboardViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public ObservableCollection<AlunoModel> CarouselViews
        {
            get { return _carouselViews; }
            set
            {
                _carouselViews = value;
                OnPropertyChanged("CarouselViews");
            }
        }

        public List<ListaComunicadosModel> ListaComunicados
        {
            get { return _listaComunicados; }
            set
            {
                _listaComunicados = value;
                OnPropertyChanged("ListaComunicados");
            }
        }

        public List<AcessoModel> ListaAcessos
        {
            get { return _listaAcessos; }
            set
            {
                _listaAcessos = value;
                OnPropertyChanged("ListaAcessos");
            }
        }

        public async void BuscarCSS()
        {
            try
            {
                await new LayoutCSS().BuscarLayoutCSS();
            }
            catch (System.Exception e)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
            }
        }

        /// <summary>
        /// Selects the first student before publishing the list, since the carousel compares the
        /// selected student as soon as it is drawn, then loads that student's latest timeline.
        /// </summary>
        public async void BuscarAlunos()
        {
            try
            {
                ObservableCollection<AlunoModel> alunos = await _apiAluno.BuscarAlunos(Login.UsuarioLocal.token, Login.UsuarioLocal.escola);
                Dashboard.AlunoSelecionado = alunos[0];
                CarouselViews = alunos;
                BuscarUltimosComunicados("ultima");
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void BuscarAcessos()
        {
            try
            {
                ListaAcessos = await _apiAluno.AlunoAcessos(Login.UsuarioLocal.token, Dashboard.AlunoSelecionado.codigo);
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// data is "ultima" for the latest day, "" for every day, or "yyyy-M-d" for one day.
        /// </summary>
        public async void BuscarUltimosComunicados(string data)
        {
            try
            {
                AlunoModel aluno = Dashboard.AlunoSelecionado;
                ListaComunicados = await _apiComunicados.BuscarUltimosComunicados(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, aluno.etapa, aluno.codigo, aluno.turma, data);
            }
            catch (System.Exception e)
            {
                // This API call shows no message of its own.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
            }
        }

        public async void EnviarPlayerID(string escola, string login, string token, string playerId)
        {
            try
            {
                await _apiOneSignal.GravarPlayerID(escola, login, token, playerId);
            }
            catch
            {
            }
        }
    }
}
