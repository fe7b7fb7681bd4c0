/*
 * Fetches a list of DestaquesModel through APIDestaques and exposes it as a bindable property.
 * BuscarDestaques passes the token and school from Views.Login.UsuarioLocal and the stage and code
 * from Views.Dashboard.AlunoSelecionado, so those static values are read at call time. It shows a
 * loading dialog while waiting.
 */
using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views.Popup;
using System;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel
{
    public class DestaquesViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private List<DestaquesModel> _destaques;
        APIDestaques _apiDestaque = new API.APIDestaques();
        public DestaquesViewModel(INavigationService navigationService )
        {
            _navigationService = navigationService;
        }


        public List<DestaquesModel> Destaques
        {
            get { return _destaques; }
            set
            {
                _destaques = value;
                // Raises change notification so bound views refresh when the whole list is
                // replaced.
                OnPropertyChanged(nameof(Destaques));
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it. Any exception hides the loading dialog and
        /// calls DialogSair.Logoff.
        /// </summary>
        public async void BuscarDestaques()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                Destaques = await _apiDestaque.BuscarDestaques(Views.Login.UsuarioLocal.token, Views.Login.UsuarioLocal.escola, Views.Dashboard.AlunoSelecionado.etapa, Views.Dashboard.AlunoSelecionado.codigo, false, false);
                UserDialogs.Instance.HideLoading();
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                DialogSair.Logoff();
            }
        }


    }
}
