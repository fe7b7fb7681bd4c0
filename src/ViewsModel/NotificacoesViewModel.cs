/*
 * Fetches the logged-in user's notifications from the chat API and exposes them through the
 * bindable Notificacoes property. The request uses the token, school and login of
 * Login.UsuarioLocal. A non-null result is also stored in the static Login.notificacoes. A null
 * result is still bound but leaves that static list as it was. No loading dialog is opened here,
 * though the catch still hides one, and an expired-session error logs the user off.
 */
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models.Chat;
using JaldeRia.Views;
using JaldeRia.Views.Chat;
using JaldeRia.Views.Popup;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeRia.ViewsModel
{
    public class NotificacoesViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<NotificacoesModel> _notificacoes;

        public List<NotificacoesModel> Notificacoes
        {
            get { return _notificacoes; }
            set
            {
                _notificacoes = value;
                OnPropertyChanged("Notificacoes");
            }
        }


        APIChat _apiChat = new APIChat();



        public NotificacoesViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }


        /// <summary>
        /// The method is async void, so the result is visible only through the Notificacoes change
        /// notification.
        /// </summary>
        public async void BuscarNotificacoes()
        {

            try
            {

                #region Notificacoes

                Notificacoes = await _apiChat.BuscarNotificacoes(Login.UsuarioLocal.token,
                                                            Login.UsuarioLocal.escola,
                                                            Login.UsuarioLocal.login);
                
                                    


                if (Notificacoes != null)
                {
                    Login.notificacoes = Notificacoes;

                    

                }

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
