/*
 * Holds the students and the school gate's location for the "Estou Chegando" page, and sends the
 * guardian's position. Both calls take the student code from the caller and only the token and
 * school from Login.UsuarioLocal. Both swallow every exception, so a failure leaves
 * LocalizacaoColegio unchanged and reports nothing from here.
 */
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using System.Collections.ObjectModel;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// "Estou Chegando": the students, the school gate's location and the guardian's position
    /// sent to the school. The API shows its own message on failure.
    /// </summary>
    public class EstouChegandoViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        APIGps _apiGps = new APIGps();

        /// <summary>
        /// Not filled by any method of this class; it is assigned through its public setter.
        /// </summary>
        ObservableCollection<AlunoModel> _carouselViews;
        LocalizacaoColegioModel _localizacaoColegio;

        public EstouChegandoViewModel(INavigationService navigationService)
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

        public LocalizacaoColegioModel LocalizacaoColegio
        {
            get { return _localizacaoColegio; }
            set
            {
                _localizacaoColegio = value;
                OnPropertyChanged("LocalizacaoColegio");
            }
        }

        /// <summary>
        /// codigo is the student code chosen on the page, not Dashboard.AlunoSelecionado.
        /// </summary>
        public async void BuscarLocalizacaoColegio(string codigo)
        {
            try
            {
                // If the call throws, the assignment is skipped and the last location, or null,
                // stays.
                LocalizacaoColegio = await _apiGps.BuscarLocalizacaoColegio(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, codigo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Coordinates arrive as strings and are forwarded unparsed; situacao is passed through as
        /// given.
        /// </summary>
        public async void AtivarGps(string codigo, string latitude, string longitude, string situacao)
        {
            try
            {
                // Latitude and longitude go first, ahead of the token and school, as the API
                // method expects.
                await _apiGps.AtivarGps(latitude, longitude, Login.UsuarioLocal.token, Login.UsuarioLocal.escola, codigo, situacao);
            }
            catch
            {
            }
        }
    }
}
