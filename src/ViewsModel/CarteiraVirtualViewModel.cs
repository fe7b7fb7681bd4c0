using JaldeRia.Interfaces;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// Registered for the student card page, which builds its QR code from the values it is
    /// opened with and reads nothing from here.
    /// </summary>
    public class CarteiraVirtualViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        public CarteiraVirtualViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
    }
}
