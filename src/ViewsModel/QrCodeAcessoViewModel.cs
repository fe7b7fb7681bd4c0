/*
 * Declares a view model with only an empty constructor and no state.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;

namespace JaldeRia.ViewsModel
{
    public class QrCodeAcessoViewModel
    {
        public QrCodeAcessoViewModel()
        {

        }
    }
}
