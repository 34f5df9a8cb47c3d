/*
 * Serves view models to XAML bindings and code through one shared set of static fields, so every
 * locator instance, whether created in XAML or resolved from ServiceLocator, returns the same
 * objects. Each view model is created lazily on first access, and a Create method does nothing
 * when one already exists. The Clear methods drop the instance so the next access builds a fresh
 * one. For the login, welcome screen and layout page models they run Cleanup first. The
 * constructor creates the loading screen model eagerly.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;

namespace Dalveno.EcoConnectDesktop.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// Use the <strong>mvvmlocatorproperty</strong> snippet to add ViewModel properties to this locator.
    /// </para>
    /// <para>
    /// You can also use Blend to do all this with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Static, so these references outlive any single locator and are shared by all of them.
        /// </summary>
        static LoadingScreenViewModel _loadingScreen;
        static MainViewModel _main;
        static LoginViewModel _login;
        static WelcomeScreenViewModel _welcomeScreen;
        static LayoutPageViewModel _layoutPage;

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Only the loading screen is created up front; the other models wait for first access.
            CreateLoadingScreen();



        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {

        }

        #region View Model locator properties and associated methods

        #region Main View Model
        public static MainViewModel MainStatic
        {
            get
            {
                if (_main == null)
                {
                    CreateMain();
                }

                return _main;
            }
        }

        /// <summary>
        /// Instance wrapper so XAML bindings, which need an instance property, reach the static
        /// model.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return MainStatic;
            }
        }

        /// <summary>
        /// Provides a method to clear the MainViewModel.
        /// </summary>
        public static void ClearMain()
        {
            // Drops the reference without any cleanup call; the next Main access builds a new
            // MainViewModel with its server list and selection reset.
            _main = null;
        }

        /// <summary>
        /// Does nothing if a model already exists, so repeated calls keep the current instance.
        /// </summary>
        public static void CreateMain()
        {
            if (_main == null)
            {
                _main = new MainViewModel();
            }
        }
        #endregion Main View Model

        #region Loading Screen
        public static LoadingScreenViewModel LoadingScreenStatic
        {
            get
            {
                if (_loadingScreen == null)
                {
                    CreateLoadingScreen();
                }

                return _loadingScreen;
            }
        }

        public LoadingScreenViewModel LoadingScreen
        {
            get
            {
                return LoadingScreenStatic;
            }
        }



        public static void CreateLoadingScreen()
        {
            if (_loadingScreen == null)
            {
                _loadingScreen = new LoadingScreenViewModel();
            }
        }

        public static void ClearLoadingScreen()
        {
            // As with ClearMain, no cleanup runs; the next access starts again from the default
            // loading message.
            _loadingScreen = null;
        }

        #endregion Loading Screen View Model

        #region Login

        public static LoginViewModel LoginStatic
        {
            get
            {
                if (_login == null)
                {
                    CreateLogin();
                }

                return _login;
            }
        }

        public LoginViewModel Login
        {
            get
            {
                return LoginStatic;
            }
        }

        /// <summary>
        /// Unlike ClearMain this is an instance method; Cleanup blanks the form and detaches
        /// LoginComplete handlers before the reference is dropped.
        /// </summary>
        public void ClearLogin()
        {
            if (_login == null)
                return;

            _login.Cleanup();
            _login = null;
        }

        public static void CreateLogin()
        {
            if (_login == null)
            {
                _login = new LoginViewModel();
            }
        }

        #endregion


        #region Workspaces

        public static WelcomeScreenViewModel WelcomeScreenStatic
        {
            get
            {
                if (_welcomeScreen == null)
                {
                    CreateWelcomeScreen();
                }

                return _welcomeScreen;
            }
        }

        public WelcomeScreenViewModel WelcomeScreen
        {
            get
            {
                return WelcomeScreenStatic;
            }
        }

        /// <summary>
        /// Runs the welcome screen model's Cleanup before dropping it; a later access creates a new
        /// one.
        /// </summary>
        public void ClearWelcomeScreen()
        {
            if (_welcomeScreen == null)
                return;

            _welcomeScreen.Cleanup();
            _welcomeScreen = null;
        }

        public static void CreateWelcomeScreen()
        {
            if (_welcomeScreen == null)
            {
                _welcomeScreen = new WelcomeScreenViewModel();
            }
        }


        public static LayoutPageViewModel LayoutPageStatic
        {
            get
            {
                if (_layoutPage == null)
                {
                    CreateLayoutPage();
                }

                return _layoutPage;
            }
        }

        public LayoutPageViewModel LayoutPage
        {
            get
            {
                return LayoutPageStatic;
            }
        }

        /// <summary>
        /// Cleanup clears RequestedLayoutId and RequireDeserialization, so a request parked by
        /// OpenLayoutById is discarded.
        /// </summary>
        public void ClearLayoutPage()
        {
            if (_layoutPage == null)
                return;

            _layoutPage.Cleanup();
            _layoutPage = null;
        }

        public static void CreateLayoutPage()
        {
            if (_layoutPage == null)
            {
                _layoutPage = new LayoutPageViewModel();
            }
        }



        #endregion

        #endregion View Model locator properties
    }
}
