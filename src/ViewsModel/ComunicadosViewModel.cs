/*
 * Loads three lists for the selected student, each in its own fetch: announcements, absences and
 * occurrences. Each fetch reads the token and school from Login.UsuarioLocal and the student from
 * Dashboard.AlunoSelecionado, so both must be set before any of them is called. The fetches share
 * one API client and are independent, so they can run in any order. They are async void, so
 * callers cannot await them and see the outcome only through the properties.
 */
using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// Announcements, absences and occurrences of the selected student, one list per tab. The
    /// page polls each list until it is set; the API shows its own message on failure.
    /// </summary>
    public class ComunicadosViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// One client serves all three fetches.
        /// </summary>
        APIComunicados _apiComunicados = new APIComunicados();

        List<ComunicadosModel> _comunicados;
        List<FaltasModel> _faltas;
        List<OcorrenciasModel> _ocorrencias;
        List<ListaComunicadosModel> _listaComunicados;

        public ComunicadosViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public List<ComunicadosModel> Comunicados
        {
            get { return _comunicados; }
            set
            {
                _comunicados = value;
                OnPropertyChanged("Comunicados");
            }
        }

        public List<FaltasModel> Faltas
        {
            get { return _faltas; }
            set
            {
                _faltas = value;
                OnPropertyChanged("Faltas");
            }
        }

        public List<OcorrenciasModel> Ocorrencias
        {
            get { return _ocorrencias; }
            set
            {
                _ocorrencias = value;
                OnPropertyChanged("Ocorrencias");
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

        /// <summary>
        /// Shows the loading indicator, then awaits the announcements of the selected student's
        /// stage and code.
        /// </summary>
        public async void BuscarComunicados()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");
                Comunicados = await _apiComunicados.BuscarComunicados(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.etapa, Dashboard.AlunoSelecionado.codigo);
            }
            catch
            {
                // Nothing is assigned on failure, so Comunicados keeps its earlier value, which is
                // null before the first success.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Unlike the other two fetches, this one also needs the student's class.
        /// </summary>
        public async void BuscarFaltas()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");
                // The class (turma) goes ahead of the student code here, an order that differs
                // from the other calls to this client.
                Faltas = await _apiComunicados.BuscarFaltas(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.etapa, Dashboard.AlunoSelecionado.turma, Dashboard.AlunoSelecionado.codigo);
            }
            catch
            {
                // On failure Faltas is left as it was.
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void BuscarOcorrencias()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");
                // Takes the same arguments as BuscarComunicados: token, school, stage and student
                // code.
                Ocorrencias = await _apiComunicados.BuscarOcorrencias(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.etapa, Dashboard.AlunoSelecionado.codigo);
            }
            catch
            {
                // On failure Ocorrencias is left as it was.
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
