using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Popup;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// View model for the lessons page: the days of lessons and virtual-room contents of the
    /// selected student.
    /// </summary>
    public class AulasViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<ListaAulasModel> _aulas;

        public List<ListaAulasModel> Aulas
        {
            get { return _aulas; }
            set
            {
                _aulas = value;
                OnPropertyChanged("Aulas");
            }
        }

        APIAulas _apiAulas = new APIAulas();

        public AulasViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Loads the lessons of the given day, or the latest ones when data is null. Aulas ends up
        /// non-null in every case (empty when nothing was found or the call failed), so a page
        /// polling it always stops waiting.
        /// </summary>
        public async void BuscarAulas(DateTime? data)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");

                List<ListaAulasModel> aulas = await _apiAulas.BuscarAulas(Login.UsuarioLocal.token,
                                                                          Login.UsuarioLocal.escola,
                                                                          Dashboard.AlunoSelecionado.etapa,
                                                                          Dashboard.AlunoSelecionado.codigo,
                                                                          Dashboard.AlunoSelecionado.turma,
                                                                          data);

                // The API returns null when the day has neither lessons nor virtual-room content.
                Aulas = aulas ?? new List<ListaAulasModel>();
            }
            catch (Exception err)
            {
                // APIAulas has already shown the error. An expired session logs off.
                if (err.Message.Contains("Sessão expirada"))
                {
                    DialogSair.Logoff();
                }
                Aulas = new List<ListaAulasModel>();
            }
            UserDialogs.Instance.HideLoading();
        }
    }
}
