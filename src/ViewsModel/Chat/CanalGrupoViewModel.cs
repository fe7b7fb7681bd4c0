/*
 * Loads the groups of one chat channel for a student and exposes them through the bindable Grupos
 * property. The request sends the token and school from Login.UsuarioLocal together with the
 * caller's type, channel id, student and group flag. Nothing is stored locally. An error
 * containing the expired-session text logs the user off, and any other error hides the loading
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
    public class CanalGrupoViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private List<GrupoModel> _grupos;

        public List<GrupoModel> Grupos
        {
            get { return _grupos; }
            set
            {
                _grupos = value;
                OnPropertyChanged("Grupos");
            }
        }

        APIChat _apiGrupo = new APIChat();

        public CanalGrupoViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// The method is async void, so the caller sees the result only when Grupos raises its
        /// change notification. When the request throws, Grupos keeps its previous value.
        /// </summary>
        public async void BuscarCanalGrupo(string tipo, int idcanal, string _aluno, bool grupo)
        {
            try
            {

                #region Grupos

                UserDialogs.Instance.ShowLoading("");

                Grupos = await _apiGrupo.BuscarGrupo(Login.UsuarioLocal.token,
                                                            Login.UsuarioLocal.escola,
                                                            _aluno,
                                                            tipo,
                                                            idcanal,
                                                            grupo);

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
