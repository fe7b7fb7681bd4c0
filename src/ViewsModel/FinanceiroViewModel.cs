/*
 * Fetches the logged-in user's students and the financial slips of the student selected on the
 * dashboard, then splits the slips into three bound lists by their situacao code. Both fetch
 * methods read the token and the lowercased school from Login.UsuarioLocal, so a session must
 * exist first, and BuscarInfoFinanceiro also needs Dashboard.AlunoSelecionado set. Any exception
 * in either fetch hides the loading dialog and calls DialogSair.Logoff. Each setter notifies
 * unconditionally, so assigning a list always refreshes its bindings.
 */
using Acr.UserDialogs;
using JaldeRia.API;
using JaldeRia.Data;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views;
using JaldeRia.Views.Popup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;


namespace JaldeRia.ViewsModel
{
    public class FinanceiroViewModel : BaseViewModel
    {
        APIFinanceiro _apiFinanceiro = new APIFinanceiro();
        APIAluno _apiAluno = new APIAluno();

        private readonly INavigationService _navigationService;

        // Boletos do aluno
        List<FinanceiroModel> _boletos;
        /// <summary>
        /// Together these three lists split Boletos, and each slip lands in exactly one of them.
        /// </summary>
        List<FinanceiroModel> _boletosEmAberto;
        List<FinanceiroModel> _boletosAVencer;
        List<FinanceiroModel> _boletosPagos;

        // Lista com o nome dos alunos
        ObservableCollection<AlunoModel> _listaAlunos;

        public FinanceiroViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

        }
        public List<FinanceiroModel> Boletos
        {
            get { return _boletos; }
            set
            {
                _boletos = value;
                OnPropertyChanged("Boletos");
            }
        }
        public List<FinanceiroModel> BoletosEmAberto
        {
            get { return _boletosEmAberto; }
            set
            {
                _boletosEmAberto = value;
                OnPropertyChanged("BoletosEmAberto");
            }
        }
        public List<FinanceiroModel> BoletosAVencer
        {
            get { return _boletosAVencer; }
            set
            {
                _boletosAVencer = value;
                OnPropertyChanged("BoletosAVencer");
            }
        }
        public List<FinanceiroModel> BoletosPagos
        {
            get { return _boletosPagos; }
            set
            {
                _boletosPagos = value;
                OnPropertyChanged("BoletosPagos");
            }
        }
        /// <summary>
        /// Exposes the student list filled by BuscarAlunos under the name the carousel binds to.
        /// </summary>
        public ObservableCollection<AlunoModel> CarouselViews
        {
            get { return _listaAlunos; }
            set
            {
                _listaAlunos = value;
                OnPropertyChanged("CarouselViews");
            }
        }

        /// <summary>
        /// As async void it cannot be awaited; the result reaches views later through the
        /// CarouselViews notification, and failures are handled only by the catch below.
        /// </summary>
        public async void BuscarAlunos()
        {
            try
            {
                CarouselViews = await _apiAluno.BuscarAlunos(Login.UsuarioLocal.token, Login.UsuarioLocal.escola.ToLower());
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                DialogSair.Logoff();
            }
        }

        /// <summary>
        /// Metodo para buscar as informações financeiras
        /// </summary>
        public async void BuscarInfoFinanceiro()
        {
            try
            {
                // A null result makes the Count check below throw, which sends control to the
                // catch block and logs the user off.
                Boletos = await _apiFinanceiro.BuscarInfoFinanceiro(Login.UsuarioLocal.token, Login.UsuarioLocal.escola.ToLower(), Dashboard.AlunoSelecionado.codigo);

                // When no slips come back, the three status lists are emptied.
                if (Boletos.Count > 0)
                {
                    // Open means any code other than PG or AV. Example: slips coded PG, AV and any
                    // third code give one item in each of the three lists.
                    BoletosEmAberto = Boletos.Where(b => b.situacao != "PG" && b.situacao != "AV").ToList();
                    BoletosAVencer = Boletos.Where(b => b.situacao == "AV").ToList();
                    BoletosPagos = Boletos.Where(b => b.situacao == "PG").ToList();
                }
                else
                {
                    BoletosEmAberto = new List<FinanceiroModel>();
                    BoletosAVencer = new List<FinanceiroModel>();
                    BoletosPagos = new List<FinanceiroModel>();
                    // The alert is shown only after the lists are reset, so the views are already
                    // empty behind it.
                    UserDialogs.Instance.Alert("Nenhum boleto encontrado", "Atenção", "OK");
                }
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                DialogSair.Logoff();
            }
        }
    }
}
