/*
 * Loads partial grades for the student selected on the dashboard in a given phase, using the
 * session token and school from Login.UsuarioLocal and the student's stage, code and course. A
 * null result shows an alert instead of failing, while any exception hides the loading dialog and
 * logs the user off.
 */
using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Popup;
using System;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel
{
    public class NotasParciaisViewModel : BaseViewModel
    {
        APINotasParciais _apiNotas = new APINotasParciais();
        private readonly INavigationService _navigationService;
        NotasParciaisModel _notas;

        /// <summary>
        /// BuscarNotas fills Notas but never this list; it is only declared and notified here.
        /// </summary>
        List<Disciplina> _disciplinanotas;

        public NotasParciaisModel Notas
        {
            get { return _notas; }
            set
            {
                _notas = value;
                OnPropertyChanged("Notas");
            }
        }


        public List<Disciplina> DisciplinaNotas
        {
            get { return _disciplinanotas; }
            set
            {
                _disciplinanotas = value;
                OnPropertyChanged("DisciplinaNotas");
            }
        }


        public NotasParciaisViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Shows the loading dialog itself and hides it on both the success and the failure path,
        /// and the null-result alert appears before the dialog is hidden.
        /// </summary>
        public async void BuscarNotas(int fase)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("", null);
                Notas = await _apiNotas.BuscarNotasParciais(Login.UsuarioLocal.token, Login.UsuarioLocal.escola, Dashboard.AlunoSelecionado.etapa, Dashboard.AlunoSelecionado.codigo, Dashboard.AlunoSelecionado.curso, fase);

                if (Notas == null)
                {
                    UserDialogs.Instance.Alert("Colégio em fase de matricula, Notas não disponível", "Atenção", "OK");
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                DialogSair.Logoff();
            }
        }
    }
}
