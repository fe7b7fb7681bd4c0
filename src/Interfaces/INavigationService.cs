/*
 * Declares navigation to an AppPages key, with an optional object parameter, plus GoBack.
 */
using JaldeRia.Enums;

namespace JaldeRia.Interfaces
{
    public interface INavigationService
    {
        void GoBack();
        void NavigateTo(AppPages pageKey);
        void NavigateTo(AppPages pageKey, object parameter);
    }
}
