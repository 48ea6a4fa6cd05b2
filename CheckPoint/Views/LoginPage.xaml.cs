/*
 * Handles sign-in and shows a sync status for stored records, with the page as its own binding
 * context. The constructor restores saved credentials before the commands and the binding context
 * are set, and every credential setter re-runs CanLogin to enable or disable the login button.
 * Each time the page appears while online, stored Login and Mark records are sent to the server in
 * pairs, and both local stores are rewritten with the pairs that failed. Login checks against
 * stored credentials when offline; when online it asks the server and opens MarkingPage only if
 * the response grants "manager". OnSizeAllocated picks margins for the "vista" layout from the
 * device type, platform and display size.
 */
using CheckPoint.Helpers;
using CheckPoint.Languages;
using CheckPoint.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CheckPoint.Helpers.NetworkHelper;

namespace CheckPoint.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        #region Private Fields

        /// <summary>
        /// Backing fields for the bound properties below; only the properties raise change
        /// notifications, so code that should update the view sets the properties, not these
        /// fields.
        /// </summary>
        private string host;
        private string user;
        private string pass;
        private bool isChecked;
        private bool isLoginButtonActive;
        private bool isActivityIndicatorRunning;

        #endregion

        #region Constructor

        public LoginPage()
        {
            InitializeComponent();

            StartingMainPage();

            // Keeps this instance in a static field on App so other code can reach the page.
            App.loginPage = this;

            // Toggling goes through the IsChecked setter, which also stores the choice in
            // Preferences.
            SaveValuesCommand = new Command(() =>
            {
                IsChecked = !IsChecked;
            });

            // Login is async void, so the command starts it and returns without waiting for it to
            // finish.
            LoginCommand = new Command(Login);

            /* Assign VersionName using de App Version */
            VersionLabel.Text = "Version " + App.VersionName;

            // Set last so the bindings read the credentials and flags already loaded above.
            BindingContext = this;
        }

        #endregion

        #region Public Properties

        public string Host
        {
            get => host;
            set
            {
                host = value;
                OnPropertyChanged(nameof(Host));
                // Re-checks all three credentials on every edit, so the button follows whatever is
                // typed.
                CanLogin();
            }
        }

        public string User
        {
            get => user;
            set
            {
                user = value;
                OnPropertyChanged(nameof(User));
                CanLogin();
            }
        }

        public string Pass
        {
            get => pass;
            set
            {
                pass = value;
                OnPropertyChanged(nameof(Pass));
                CanLogin();
            }
        }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                // Stores "*" when checked and an empty string when unchecked; StartingMainPage
                // only treats an exact "*" as on.
                if (isChecked)
                {
                    Preferences.Set("guardarLogin", "*");
                }
                else
                {
                    Preferences.Set("guardarLogin", "");
                }
            }
        }

        public bool IsLoginButtonActive
        {
            get => isLoginButtonActive;
            set
            {
                isLoginButtonActive = value;
                OnPropertyChanged(nameof(IsLoginButtonActive));
            }
        }

        public bool IsActivityIndicatorRunning
        {
            get => isActivityIndicatorRunning;
            set
            {
                isActivityIndicatorRunning = value;
                OnPropertyChanged(nameof(IsActivityIndicatorRunning));
            }
        }

        public Command SaveValuesCommand { get; set; }
        public Command LoginCommand { get; set; }

        #endregion

        #region Life Cycle Method

        protected override void OnAppearing()
        {
            base.OnAppearing();

            /* Change to correct page */
            App.isLoginPage = true;

            /* check if there are some record to sync */
            if (App.IsOnline)
            {
                // Not awaited: the sync method returns at its first await, or when it finishes if
                // there is nothing to send, and CanLogin below then sets the button from the three
                // credentials.
                SyncWhitServer();
            }

            CanLogin();
        }

        protected override bool OnBackButtonPressed()
        {
            /* Close app */
            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();

            // Returning true marks the back press as handled, so the page is not popped from the
            // navigation stack.
            return true;
        }

        #endregion

        #region Private methods

        private void StartingMainPage()
        {
            /* Checchk field GuardarLogin and chose save credentials or not*/
            if (Preferences.Get("guardarLogin", "").Equals("*"))
            {
                // Setting IsChecked through its setter writes "*" to "guardarLogin" again, which
                // is the value just read.
                IsChecked = true;

                Host = Preferences.Get("host", "");
                User = Preferences.Get("user", "");
                // Result blocks the constructor's thread until the secure storage read completes.
                Pass = SecureStorage.GetAsync("password").Result;
            }
            else
            {
                IsChecked = false;
            }

            /* Set flag offline in blank */
            Preferences.Set("offline", " ");

        }

        private void CanLogin()
        {
            // Example: Host "a", User "b" and an empty Pass disable the button; a null value
            // counts the same as empty.
            if (!(string.IsNullOrEmpty(Host)) && !(string.IsNullOrEmpty(User)) && !(string.IsNullOrEmpty(Pass)))
            {
                IsLoginButtonActive = true;
            }
            else
            {
                IsLoginButtonActive = false;
            }
        }

        private async void Login()
        {
            // Repeats the CanLogin test because the command can run even when the button state has
            // not been refreshed.
            if (!(string.IsNullOrEmpty(Host)) && !(string.IsNullOrEmpty(User)) && !(string.IsNullOrEmpty(Pass)))
            {
                IsActivityIndicatorRunning = true;

                // Offline path: the alert is shown first, then only the user name and password are
                // compared with the stored ones; the typed Host is not checked.
                if (!App.IsOnline)
                {
                    await DisplayAlert(
                        LoginPageText.NoConnectionTitle ?? "",
                        LoginPageText.NoConnectionDescription ?? "",
                        LoginPageText.AllertConfirm ?? "");

                    var loginUser = Preferences.Get("user", "");
                    if (User.Equals(loginUser) && Pass.Equals(await SecureStorage.GetAsync("password")))
                    {
                        IsActivityIndicatorRunning = false;

                        // Both values come from local storage, since the server cannot be reached.
                        App.AutorizedUsers = LogoClass.GetList();
                        App.StaticLogin = Models.Login.Get();

                        await Navigation.PushAsync(new MarkingPage());
                    }
                    else
                    {
                        await DisplayAlert(
                            LoginPageText.NoOfflineAvaibleTitle ?? "",
                            LoginPageText.NoOfflineAvaibleDescription ?? "",
                            LoginPageText.AllertConfirm ?? "");
                    }
                }
                else
                {
                    // Online path: the new Login becomes App.StaticLogin and is stored locally
                    // before the request is made.
                    var newLogin = Models.Login.CreateLogin(User, Host, Pass);

                    App.StaticLogin = newLogin;

                    /* Insert when run out of charge */
                    Models.Login.Insert(App.StaticLogin);

                    /* make request */
                    var response = await MakeLoginRequest(newLogin);

                    // A null response only stops the indicator; no message is shown here.
                    if (response != null)
                    {
                        /* save these preferences for fastest  load all page */
                        Preferences.Set("nombre", response.nombre);
                        // Stores the response fields as preferences for other pages to read.
                        Preferences.Set("id_user", response.id_user);
                        Preferences.Set("version", response.version);
                        Preferences.Set("card", response.card);

                        /* load the  AutorizedUsers*/
                        App.AutorizedUsers = response.logo;

                        LogoClass.Insert(response);

                        var allowEnter = false;

                        // "geolocation" is reset before the loop, so it is "*" only if this
                        // response lists a geo function; "manager" and "online" are only written
                        // when present and are not cleared here.
                        if (response.funciones != null)
                        {
                            Preferences.Set("geolocation", "");

                            // Example: functions ["geoAlways", "online"] store the location and
                            // "online" but leave allowEnter false, so the user stays on this page.
                            foreach (var func in response.funciones)
                            {
                                if (func.Equals("manager"))
                                {
                                    allowEnter = true;

                                    Preferences.Set("manager", func);
                                }
                                else if (func == "geoAlways" || func == "geoIfPossible")
                                {
                                    Preferences.Set("geolocation", "*");
                                    Preferences.Set("latitude", DeviceInfoModel.Latitude);
                                    Preferences.Set("longitude", DeviceInfoModel.Longitude);
                                }
                                else if (func == "online")
                                {
                                    Preferences.Set("online", func);
                                }
                            }
                        }

                        if (allowEnter)
                        {
                            // Credentials are saved for next time and the host is recorded only
                            // after the manager check passes.
                            IsActivityIndicatorRunning = false;
                            /* save the new login data */
                            SaveHelper.SaveLoginDataForNextTime(Host, User, Pass);
                            /* set the host into backup */
                            DeviceInfoModel.Host = host;
                            /* Go to Main Page */
                            await Navigation.PushAsync(new MarkingPage());
                        }
                        else
                        {

                            IsActivityIndicatorRunning = false;
                        }
                    }
                    else
                    {
                        IsActivityIndicatorRunning = false;
                    }
                }
            }
            else
            {
                await DisplayAlert("Error", "Insert all credentials", "Ok");
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Display pixels divided by density give device-independent units; for example, 1080
            // by 1920 at density 3 gives 360 by 640. The margins use the whole display's size
            // rather than the allocated width and height.
            var deviceHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            var deviceWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

            // Thickness(h, v) applies h to left and right and v to top and bottom. Sizes exactly
            // on a boundary (500, 950, 800, 825, 900) or a square Android display match no branch
            // and keep the current margin.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (deviceWidth > 500 && deviceWidth < 950)
                    {
                        vista.Margin = new Thickness(150, 180);
                    }
                    else if (deviceWidth > 950)
                    {
                        vista.Margin = new Thickness(240, 400);
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    /* HORIZONTAL using heigth device */
                    if (deviceWidth > deviceHeight)
                    {
                        /* tablet 8" */
                        if (deviceHeight < 810)
                        {
                            // Android tablets in landscape are split on height, and in portrait on
                            // width, both at 810.
                            vista.Margin = new Thickness(350, 100);

                        }/* tablet 10" */
                        else
                        {
                            vista.Margin = new Thickness(600, 125);
                        }
                    }/*VERTICAL using heigth device */
                    else if (deviceWidth < deviceHeight)
                    {
                        /* tablet 8" */
                        if (deviceWidth < 810)
                        {
                            vista.Margin = new Thickness(175, 310);
                        }/* tablet  10" */
                        else
                        {
                            vista.Margin = new Thickness(225, 610);
                        }
                    }
                }
            }
            else /* this is for phones */
            {
                /* Apple*/
                if (Device.RuntimePlatform == "iOS")
                {
                    /* iphone se , 5s*/
                    if (deviceHeight < 800)
                    {
                        vista.Margin = new Thickness(50, 180);
                    }
                    /* iphone 6, 72 plus & iphone x*/
                    else if (deviceHeight > 800)
                    {
                        vista.Margin = new Thickness(50, 240);
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    /* heigth < 825 lista completa visible*/
                    if (deviceHeight < 825)
                    {
                        // Example: a 360 by 640 phone has height 640, below 825, so it gets
                        // margins of 50 left and right and 140 top and bottom.
                        vista.Margin = new Thickness(50, 140);
                    }
                    /* heigth > 825 y <900 caso std y ciertos lomos de nexus 5 */
                    else if (deviceHeight > 825 && deviceHeight < 900)
                    {
                        vista.Margin = new Thickness(50, 180);
                    }
                    /*heigth> 900 nexus 7 nuevo, pixel3*/
                    else if (deviceHeight > 900)
                    {
                        vista.Margin = new Thickness(50, 240);
                    }
                }
            }
        }

        private async void SyncWhitServer()
        {
            // Counts the dots for the status label: each tick of the one-second timer shows 0, 1,
            // 2, then 3 dots and starts over, and returning true keeps the timer repeating.
            var valueDots = 0;

            Device.StartTimer(System.TimeSpan.FromMilliseconds(1000), () =>
            {
                switch (valueDots)
                {
                    case 0:
                        SyncLabel.Text = "Syncing whit server";
                        valueDots++;
                        break;

                    case 1:
                        SyncLabel.Text = "Syncing whit server.";
                        valueDots++;
                        break;

                    case 2:
                        SyncLabel.Text = "Syncing whit server..";
                        valueDots++;
                        break;

                    default:
                        SyncLabel.Text = "Syncing whit server...";
                        valueDots = 0;
                        break;
                }
                return true;
            });

            /* Display loading animation */
            ActivityIndicator.IsRunning = true;
            SyncStackLayout.IsVisible = true;
            // Disabled while syncing and re-enabled at the end, including after an error.
            IsLoginButtonActive = false;

            /* the marks not sent are kept for the next sync */
            var unsentLogins = new System.Collections.Generic.List<Models.Login>();
            var unsentMarks = new System.Collections.Generic.List<Mark>();

            try
            {
                var loginList = Models.Login.GetAll();
                var markList = Mark.Get();
                var login = Models.Login.Get();
                /* each login is sent with the mark at its place */
                var pairs = System.Math.Min(loginList.Count, markList.Count);

                unsentLogins.AddRange(loginList.GetRange(0, pairs));
                unsentMarks.AddRange(markList.GetRange(0, pairs));

                /* when data base of login or mark are empty, the hide the animation loading*/
                if (loginList.Count == 0 || markList.Count == 0 || login == null)
                {
                    SyncStackLayout.IsVisible = false;

                    // The finally block still runs on this return, so both stores are rewritten
                    // from the unsent lists.
                    return;
                }

                var valideNumber = 0;
                var invalidNumber = 0;

                for (var i = 0; i < pairs; i++)
                {
                    // The pair is sent in order, login then mark, and counts as valid only if both
                    // requests succeed.
                    var okLogin = await NetworkHelper.SendRequestServerLoginAsync(loginList[i]);
                    var okMark = await NetworkHelper.SendRequestServerMark(markList[i]);

                    /* display loading animation */
                    await System.Threading.Tasks.Task.Delay(500);

                    if (okLogin && okMark)
                    {
                        valideNumber++;
                        // Removes the same objects that were copied in from loginList and
                        // markList. Example: with three pairs where only the second fails, only
                        // the second login and mark remain to be stored again.
                        unsentLogins.Remove(loginList[i]);
                        unsentMarks.Remove(markList[i]);
                    }
                    else
                    {
                        invalidNumber++;
                    }
                }

                /* display the sync information */
                DisplayDataHelper.ShowSyncToast(this, valideNumber, invalidNumber);

                /* hide Animation layout */
                ActivityIndicator.IsRunning = false;
                SyncStackLayout.IsVisible = false;
            }
            catch (System.Exception m)
            {
                // Any exception in reading or sending ends the loop; pairs not yet tried are still
                // in the unsent lists.
                await DisplayAlert("Error", m.Message, "Ok");

                IsLoginButtonActive = true;
            }
            finally
            {
                // Clears both tables and then stores only the unsent records, so sent pairs are
                // not sent again on the next sync.
                Mark.Clear();
                Models.Login.DeleteAll();
                // Logins are restored with InsertForStorage, while marks use Mark.Insert.
                unsentLogins.ForEach(Models.Login.InsertForStorage);
                unsentMarks.ForEach(Mark.Insert);
            }

            // Reached after success or a caught error, but not after the early return, where the
            // CanLogin call in OnAppearing sets the button instead.
            IsLoginButtonActive = true;
        }

        #endregion
    }
}
