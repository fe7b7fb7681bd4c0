/*
 * Fetches a student's pedagogical access entries and exposes them through the bindable Pedagogico
 * property. Unlike the chat view models, it calls the student API and sends only the user's token
 * and the student, not the school. An error with the expired-session text logs the user off, and
 * any other error hides the loading dialog.
 */
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Models.Chat;
using JaldeRia.Views;
using JaldeRia.Views.Popup;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel.Chat
{
    public class PedagogicoViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<PedagogicoModel> _pedagogico;

        public List<PedagogicoModel> Pedagogico
        {
            get { return _pedagogico; }
            set
            {
                _pedagogico = value;
                OnPropertyChanged("Pedagogico");
            }
        }

        APIAluno _apiPedagogico = new APIAluno();

        public PedagogicoViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }


        /// <summary>
        /// The loading dialog opened here is closed by this method only on failure. On success
        /// Pedagogico is set and the dialog is left open for the caller to close.
        /// </summary>
        public async void BuscarAcessoPedagogico(string _aluno)
        {
            
            try
            {

                #region Pedagogico

                UserDialogs.Instance.ShowLoading("");

                Pedagogico = await _apiPedagogico.PedagogicoAcessos(Login.UsuarioLocal.token,
                                                                    _aluno);

                

                #endregion

            }
            catch (Exception err)
            {

                if (err.Message.Contains("Sessão expirada"))
                {
                    UserDialogs.Instance.ShowLoading("Erro view model" + err.Message);
                    DialogSair.Logoff();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
                
            }
          

        }
    }
}
