/*
 * Fetches the report card of one term for the selected student and publishes its parts as bindable
 * properties. BuscarBoletim reads the token and school from Login.UsuarioLocal and the stage, code
 * and course from Dashboard.AlunoSelecionado, so both must be set before it runs. Its result is
 * split into Valores, DisciplinaBoletim and Boletins, with Boletim assigned last. Since the method
 * is async void, a caller cannot await it and sees the result only through these properties.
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
    /// Report card of one term for the selected student. The page polls Boletim, so the grid's
    /// headings and rows are set before it.
    /// </summary>
    public class BoletimViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        APIBoletim _apiBoletim = new APIBoletim();

        /// <summary>
        /// Backing fields; each is replaced as a whole by its property setter, which raises the
        /// change for the page.
        /// </summary>
        BoletimModel _boletim;
        List<FaseModel> _boletins;
        List<ComponenteBoletimModel> _valores;
        List<DisciplinaBoletimModel> _disciplinaBoletim;

        public BoletimViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public BoletimModel Boletim
        {
            get { return _boletim; }
            set
            {
                _boletim = value;
                OnPropertyChanged("Boletim");
            }
        }

        public List<FaseModel> Boletins
        {
            get { return _boletins; }
            set
            {
                _boletins = value;
                OnPropertyChanged("Boletins");
            }
        }

        public List<ComponenteBoletimModel> Valores
        {
            get { return _valores; }
            set
            {
                _valores = value;
                OnPropertyChanged("Valores");
            }
        }

        public List<DisciplinaBoletimModel> DisciplinaBoletim
        {
            get { return _disciplinaBoletim; }
            set
            {
                _disciplinaBoletim = value;
                OnPropertyChanged("DisciplinaBoletim");
            }
        }

        /// <summary>
        /// The terms are taken from the first report card only: replacing them would move the
        /// carousel back to its first term.
        /// </summary>
        public async void BuscarBoletim(int fase)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");
                // The fase number goes to the API as given. If this call throws, nothing below
                // runs, so every property keeps its earlier value, and Boletim stays null on a
                // first load.
                BoletimModel boletim = await _apiBoletim.BuscarBoletim(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.etapa, Dashboard.AlunoSelecionado.codigo, Dashboard.AlunoSelecionado.curso, fase);
                Valores = boletim.componentes;
                DisciplinaBoletim = boletim.disciplinas;
                // Example: term 1 is loaded, then term 3. Boletins keeps term 1's fases list,
                // while Valores, DisciplinaBoletim and Boletim change to term 3's.
                if (Boletins == null)
                {
                    Boletins = boletim.fases;
                }
                Boletim = boletim;
            }
            catch
            {
                // The loading indicator is hidden here only when the fetch or the assignments
                // throw.
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
