/*
 * Loads a student's partial grades for one term. It splits the response into the subject list and,
 * on the first load only, the list of terms shown in a carousel. Each request sends the token and
 * school from Login.UsuarioLocal and the stage, code and course of Dashboard.AlunoSelecionado.
 * Trimestres is filled once and then kept, so switching term only refreshes Notas and
 * DisciplinaNotas.
 */
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;

namespace JaldeRia.ViewsModel
{
    public class NotasViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;

        private NotasParciaisModel _notas;

        private List<Disciplina> _disciplinanotas;

        /// <summary>
        /// This list is filled from the first successful response and is not replaced afterwards,
        /// so its FaseModel objects keep the images assigned in BuscarNotas.
        /// </summary>
        private List<FaseModel> _trimestres;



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

        public List<FaseModel> Trimestres
        {
            get { return _trimestres; }
            set
            {
                _trimestres = value;
                OnPropertyChanged("Trimestres");
            }
        }

        APINotasParciais _apiNotas = new APINotasParciais();

        public NotasViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        
        public async void BuscarNotas(int fase)
        {
            try
            {

               
                UserDialogs.Instance.ShowLoading("");

                Notas = await _apiNotas.BuscarNotasParciais(Login.UsuarioLocal.token,
                                                            Login.UsuarioLocal.escola,
                                                            Dashboard.AlunoSelecionado.etapa,
                                                            Dashboard.AlunoSelecionado.codigo,
                                                            Dashboard.AlunoSelecionado.curso,
                                                            fase);

                // This line dereferences the response, so a null result throws here and goes to
                // the catch.
                DisciplinaNotas = Notas.disciplinas;

                // Trimestres is null only before the first successful load.
                if (Trimestres == null)
                {
                    Trimestres = Notas.fases;

                    // Each term code maps to an image name built from the school's style. With
                    // estiloCSSEscola "azul" and fase "2", the image is "carrossel" + "azul" +
                    // "segundo", giving "carrosselazulsegundo". Codes other than "1" to "4" leave
                    // Image unchanged.
                    foreach (FaseModel f in Trimestres)
                    {
                        if (f.fase == "1")
                        {
                            f.Image = "carrossel" + Login.UsuarioLocal.estiloCSSEscola + "primeiro";
                        }
                        if (f.fase == "2")
                        {
                            f.Image = "carrossel" + Login.UsuarioLocal.estiloCSSEscola + "segundo";
                        }
                        if (f.fase == "3")
                        {
                            f.Image = "carrossel" + Login.UsuarioLocal.estiloCSSEscola + "terceiro";
                        }
                        if (f.fase == "4")
                        {
                            f.Image = "carrossel" + Login.UsuarioLocal.estiloCSSEscola + "final";
                        }
                    }
                }

                // Reached only on success; the catch hides the loading dialog too.
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception)
            {
                // A failed request was already shown by the API; a term with no grades comes back
                // null. The empty list lets the page stop waiting and say no grade was found.
                DisciplinaNotas = new List<Disciplina>();
                UserDialogs.Instance.HideLoading();
            }
            
        }
    }
}
