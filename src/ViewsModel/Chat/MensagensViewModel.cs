/*
 * Reads and sends chat messages through the chat API for the student selected on the dashboard.
 * Both methods take the token and school from Login.UsuarioLocal and the student code from
 * Dashboard.AlunoSelecionado, so both must be set before either method is called. BuscarMensagens
 * replaces the bindable Mensagens list with the conversation for one destination. GravarMensagem
 * only posts a message and leaves Mensagens untouched, so BuscarMensagens must run again to show
 * the new message. Expired-session errors log the user off, and other errors just hide the loading
 * dialog.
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
using Xamarin.Forms;

namespace JaldeRia.ViewsModel.Chat
{
    public class MensagensViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<MensagemModel> _mensagens;

        public List<MensagemModel> Mensagens
        {
            get { return _mensagens; }
            set
            {
                _mensagens = value;
                OnPropertyChanged("Mensagens");
            }
        }

        APIChat _apiMensagens = new APIChat();

        public MensagensViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// This method opens no loading dialog itself, yet its catch still hides one. A dialog
        /// opened by the caller is therefore closed here only when the request fails.
        /// </summary>
        public async void BuscarMensagens(int codigoDestino,
                                          int idCanal,
                                          int idUsuarioDestino,
                                          string tipo,
                                          bool grupoDestino)
        {

            try
            {
                

                #region Mensagens

                // The arguments go in a different order from this method's parameters:
                // idUsuarioDestino and tipo are passed before idCanal.
                Mensagens = await _apiMensagens.BuscarMensagens(Login.UsuarioLocal.token,
                                                             Login.UsuarioLocal.escola,
                                                             Dashboard.AlunoSelecionado.codigo,
                                                             codigoDestino,
                                                             idUsuarioDestino,
                                                             tipo,
                                                            idCanal,
                                                              grupoDestino);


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

        /// <summary>
        /// The method is async void. When a send fails with anything other than an expired session,
        /// the loading dialog is hidden and nothing more happens, so the caller gets no signal
        /// about whether the message was stored.
        /// </summary>
        public async void GravarMensagem(int codigoDestino,
                                          int idCanal,
                                         int idUsuarioOrigem,
                                          int idUsuarioDestino,
                                          string tipo,
                                         string mensagem,
                                         bool grupoDestino,
                                         string turma)
        {

            try
            {


                #region Mensagens

                // The awaited result is discarded, so the only sign of success is that no
                // exception was thrown.
                await _apiMensagens.GravarMensagem(Login.UsuarioLocal.token,
                                                            Login.UsuarioLocal.escola,
                                                             Dashboard.AlunoSelecionado.codigo,
                                                             codigoDestino,
                                                            idUsuarioOrigem,
                                                             idUsuarioDestino,
                                                             tipo,
                                                            idCanal,
                                                            mensagem,
                                                             grupoDestino,
                                                             turma);



                #endregion

            }
            catch (Exception err)
            {

                
                // As when loading, only an expired session logs the user off.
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
