/*
 * Registers the view model types with the SimpleIoc container at construction and exposes one
 * property per view model for bindings to resolve. Each getter asks ServiceLocator.Current, which
 * the constructor points at SimpleIoc.Default, so the locator must be constructed before any
 * getter is read. By default SimpleIoc returns one cached instance per registered type, so code
 * and bindings that read the same property share its state, such as LoginViewModel's school and
 * style.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using JaldeRia.ViewsModel.Chat;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before the first GetInstance call, because every property below resolves
            // through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Register only records the type, and instances are built on first request; view
            // models whose constructors take INavigationService, such as this one, can only be
            // built if the container can supply that interface.
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<DashboardViewModel>();
            SimpleIoc.Default.Register<ComunicadosViewModel>();
            SimpleIoc.Default.Register<CarteiraVirtualViewModel>();
            SimpleIoc.Default.Register<AulasViewModel>();
            SimpleIoc.Default.Register<FinanceiroViewModel>();
            SimpleIoc.Default.Register<BoletimViewModel>();
            SimpleIoc.Default.Register<NotasParciaisViewModel>();
            SimpleIoc.Default.Register<NotasViewModel>();
            SimpleIoc.Default.Register<EstouChegandoViewModel>();

            SimpleIoc.Default.Register<CanalComunicacaoViewModel>();
            SimpleIoc.Default.Register<CanalGrupoViewModel>();
            SimpleIoc.Default.Register<MensagensViewModel>();
            SimpleIoc.Default.Register<PedagogicoViewModel>();
            SimpleIoc.Default.Register<NotificacoesViewModel>();
            SimpleIoc.Default.Register<DestaquesViewModel>();
        }

        /// <summary>
        /// Resolves on every read instead of keeping a field and relies on the container to reuse
        /// the instance.
        /// </summary>
        public LoginViewModel Login
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LoginViewModel>();
            }
        }

        public DashboardViewModel Dashboard
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DashboardViewModel>();
            }
        }

        public ComunicadosViewModel Comunicados
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ComunicadosViewModel>();
            }
        }

        public CarteiraVirtualViewModel CarteiraVirtual
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CarteiraVirtualViewModel>();
            }
        }

        public AulasViewModel Aulas
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AulasViewModel>();
            }
        }

        public FinanceiroViewModel Financeiro
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FinanceiroViewModel>();
            }
        }

        public BoletimViewModel Boletim
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BoletimViewModel>();
            }
        }

        public NotasViewModel NotasParciais
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NotasViewModel>();
            }
        }

        public NotasViewModel Notas
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NotasViewModel>();
            }
        }

        public EstouChegandoViewModel EstouChegando
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EstouChegandoViewModel>();
            }
        }

        public CanalComunicacaoViewModel CanalComunicacao
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CanalComunicacaoViewModel>();
            }
        }

        public CanalGrupoViewModel CanalGrupo
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CanalGrupoViewModel>();
            }
        }

        /// <summary>
        /// Exposed as CanalMensagem but resolves MensagensViewModel, so bindings must use the
        /// property name, not the type name.
        /// </summary>
        public MensagensViewModel CanalMensagem
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MensagensViewModel>();
            }
        }
        public PedagogicoViewModel Pedagogico
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PedagogicoViewModel>();
            }
        }

        public NotificacoesViewModel Notificacoes
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NotificacoesViewModel>();
            }
        }

        public DestaquesViewModel Destaques
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DestaquesViewModel>();
            }
        }
    }
}
