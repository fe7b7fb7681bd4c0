using GalaSoft.MvvmLight.Ioc;
using JaldeRia.Data;
using JaldeRia.Interfaces;
using JaldeRia.Views;
using JaldeRia.Views.Introducao;
using JaldeRia.Views.Menu;
using JaldeRia.ViewsModel;
using Xamarin.Forms;

namespace JaldeRia
{
    /// <summary>
    /// Declares no resources: the pages read an empty Resources as "theme not loaded yet" and
    /// load the school's theme themselves.
    /// </summary>
    public partial class App : Application
    {
        public static ViewModelLocator Locator { get; private set; }

        /// <summary>
        /// Push id, set once the push service reports it; null until then.
        /// </summary>
        public static string playID { get; set; }

        public App()
        {
            InitializeComponent();

            // Every view model takes an INavigationService, so it is registered before the
            // locator resolves any of them.
            SimpleIoc.Default.Register<INavigationService, NavigationService>();
            Locator = new ViewModelLocator();

            // The school that sign-out returns to; nothing else sets it before sign-in.
            Locator.Login.Colegio = "IXTAVIK";
            Locator.Login.ColegioLogotipo = "ixtavik";

            new Database().GetUser();
            if (Login.UsuarioLocal != null)
            {
                MainPage = new MasterPage("Dashboard");
            }
            else
            {
                MainPage = new IntroCarousel();
            }
        }
    }
}
