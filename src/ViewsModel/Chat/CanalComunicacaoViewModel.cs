/*
 * Fetches a student's communication channels from the chat API, shows them through the bindable
 * Canais property and mirrors them into the local SQLite store. The static
 * CanalComunicacao.canaisLocal decides how they are stored. When it is null, each channel is
 * inserted. Otherwise each is updated. After a successful fetch that static list is replaced, so
 * later calls take the update path. An error whose message contains the expired-session text logs
 * the user off. Any other error just hides the loading dialog.
 */
using JaldeRia.API;
using JaldeRia.Data;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Models.Chat;
using JaldeRia.Views;
using JaldeRia.Views.Chat;
using JaldeRia.Views.Popup;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace JaldeRia.ViewsModel.Chat
{
    public class CanalComunicacaoViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<CanalModel> _canais;

        public List<CanalModel> Canais
        {
            get { return _canais; }
            set
            {
                _canais = value;
                OnPropertyChanged("Canais");
            }
        }

        APIChat _apiCanais = new APIChat();

        public CanalComunicacaoViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        /// <summary>
        /// The method is async void, so callers cannot await it and see the result only through the
        /// Canais change notification. Login.UsuarioLocal must already be loaded, for example by
        /// Database.GetUser, because its token and school are sent with the request.
        /// </summary>
        public async void BuscarCanalCom(string _aluno)
        {

            try
            {

                #region Canais

                UserDialogs.Instance.ShowLoading("");

                Canais = await _apiCanais.BuscarCanais(Login.UsuarioLocal.token,
                                                            Login.UsuarioLocal.escola,
                                                            _aluno);
                                    


                if (Canais != null)
                {

                    
                    
                    // A null local list means nothing is cached yet, so InsertOrReplace is used.
                    // Otherwise Update is used, which only changes a row whose primary key already
                    // exists.
                    if (CanalComunicacao.canaisLocal == null)
                    {
                        foreach (CanalModel canal in Canais)
                        {
                            Database db = new Database();
                             db.SaveCanais(canal);
                        }
                    }
                    else
                    {
                        foreach (CanalModel canal in Canais)
                        {
                            Database db = new Database();
                            db.UpdateCanais(canal);
                        }
                    }

                    // Replacing the static list makes the next call take the update branch.
                    CanalComunicacao.canaisLocal = Canais;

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
