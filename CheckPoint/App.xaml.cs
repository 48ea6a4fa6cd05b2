/*
 * Shared Xamarin.Forms application: the constructor loads the XAML, starts a connection watcher
 * and roots a navigation stack at a new login page. The public static fields are state that the
 * pages share and set. VersionName reads the installed app's version.
 */
using System.Collections.Generic;
using CheckPoint.Helpers;
using CheckPoint.Models;
using CheckPoint.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CheckPoint
{
    public partial class App : Application
    {
        #region Static Fields

        public static bool isLoginPage;
        public static LoginPage loginPage;
        public static MarkingPage markPage;
        public static bool IsOnline;
        public static Login StaticLogin;
        public static List<string> AutorizedUsers;

        #endregion

        #region Constructor

        public App()
        {
            InitializeComponent();

            /* watch the connection */
            new NetworkHelper();

            MainPage = new NavigationPage(new LoginPage());
        }

        #endregion

        #region Public Properties

        public static string VersionName => AppInfo.VersionString;

        #endregion
    }
}
