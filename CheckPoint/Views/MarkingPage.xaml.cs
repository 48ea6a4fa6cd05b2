/*
 * Runs the clocking screen, where a scan command opens a camera scanner: a Google Vision
 * CameraView on phones and a ZXing view on every other idiom. Each QR read reaches its matching
 * handler on the main thread. The handler extracts a user code, checks it against
 * App.AutorizedUsers, and records the clocking through SaveHelper, online or offline, with a
 * sound, a toast or a result panel. IsFlashActive holds the torch state between scans, and each
 * newly built scanner starts from it. On each of their return paths, both handlers turn scanning
 * back on so the next code can be read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using ZXing;
using CheckPoint.Languages;
using CheckPoint.Helpers;
using ZXing.Mobile;
using Plugin.SimpleAudioPlayer;
using GoogleVisionBarCodeScanner;
using System.Threading;

namespace CheckPoint.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkingPage : ContentPage
    {

        /// <summary>
        /// Referencias para el escaneo de códigos QR
        /// </summary>
        CameraView GoogleQrCodeReader;
        /// <summary>
        /// Tablet scanner, built fresh by each ScanTablet call; the ZXing handler pauses and
        /// resumes it through IsScanning.
        /// </summary>
        ZXingScannerView ZXingQrCodeReader;
        /// <summary>
        /// Stays null unless the constructor runs on a tablet, because only ScanTablet reads it.
        /// </summary>
        MobileBarcodeScanningOptions ZXingQrCodeOptions;

        /// <summary>
        /// Encapsulador para la linterna
        /// </summary>
        public bool IsFlashActive { get; set; }
        /// <summary>
        /// When true, the delayed torch sync in ScanTablet skips applying IsFlashActive to the
        /// ZXing view.
        /// </summary>
        public bool IsFrontCamera { get; set; }

        /// <summary>
        /// Encapsulador para los comandos de la pagina
        /// </summary>

        public Command LogoutCommand { get; set; }
        /// <summary>
        /// Bound from the page markup through BindingContext, which the constructor sets to this
        /// page.
        /// </summary>
        public Command FlashOnCommand { get; set; }
        public Command FlashOffCommand { get; set; }
        public Command ScanCommand { get; set; }

        /// <summary>
        /// Sets up commands and scanner options, but no camera; nothing scans until ScanCommand
        /// runs.
        /// </summary>
        public MarkingPage()
        {
            InitializeComponent();
            // Publishes this instance through the static App.markPage; any later MarkingPage, such
            // as the one OnBackButtonPressed creates, overwrites it.
            App.markPage = this;

            //Inicializar la configuración del escaneador ZXING
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ZXingQrCodeOptions = GetScanOptions();
            }

            LogoutCommand = new Command(GoToLogin);
            FlashOnCommand = new Command(FlashOn);
            FlashOffCommand = new Command(FlashOff);
            ScanCommand = new Command(Scan);

            VersionLabel.Text = "Version " + App.VersionName;

            // Set after the commands are assigned: the properties raise no change notification, so
            // bindings must find them already set when they first evaluate.
            BindingContext = this;
        }

        /// <summary>
        /// Repeatedly removes the page just below the top until only two remain, then pops this
        /// page. Example: for [Root, Login, A, Marking], the first pass removes A and the second
        /// removes Login, leaving [Root, Marking]; the pop then shows Root.
        /// </summary>
        private async void GoToLogin()
        {
            while (Navigation.NavigationStack.Count != 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }

            // Pops through the application's main page navigation rather than this page's own
            // Navigation property.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// The two icons always change as a pair, so exactly one of them looks active.
        /// </summary>
        private void FlashOn()
        {
            FlashOnImage.Source = "flashonactive.png";
            FlashOffImage.Source = "flashoffdisable.png";

            // Only the phone scanner is switched live; the tablet view gets IsFlashActive when
            // ScanTablet builds it.
            if (GoogleQrCodeReader != null)
            {
                GoogleQrCodeReader.DefaultTorchOn = true;
            }

            // Remembered so a scanner created later starts with the torch in this state.
            IsFlashActive = true;
        }

        private void FlashOff()
        {
            FlashOnImage.Source = "flashondisable.png";
            FlashOffImage.Source = "flashoffactive.png";

            if (GoogleQrCodeReader != null)
            {
                GoogleQrCodeReader.DefaultTorchOn = false;
            }


            // Kept false so the next scanner built starts with the torch off.
            IsFlashActive = false;
        }

        private void Scan()
        {
           
            // Only the Phone idiom uses the Google Vision scanner; tablets and any other idiom
            // take the ZXing path.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                ScanPhone();
            }
            else
            {
                ScanTablet();
            }
        }

        private void ScanPhone()
        {

            // Permission and QR-only format are set before the CameraView is created and starts
            // reading.
            Methods.AskForRequiredPermission();
            Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);

            // A new view is created on every scan request, with its torch taken from
            // IsFlashActive.
            GoogleQrCodeReader = new CameraView
            {
                DefaultTorchOn = IsFlashActive,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Detections are handled by GoogleFireBase_OnScanResult.
            GoogleQrCodeReader.OnDetected += GoogleFireBase_OnScanResult;

            ScanContainer.Children.Add(GoogleQrCodeReader);

            // Swaps the base panel for the scan panel holding ScanContainer.
            VistaBase.IsVisible = false;
            VistaScan.IsVisible = true;
            // Detection is reported only after this call; each path in the phone handler calls it
            // again to accept the next code.
            Methods.SetIsScanning(true);
        }

        private void ScanTablet()
        { 
            // Built with analysis and scanning off so the handler is attached and the view is in
            // the layout before any frame is read.
            ZXingQrCodeReader = new ZXingScannerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsTorchOn = IsFlashActive,
                IsAnalyzing = false,
                IsScanning = false,
                Options = ZXingQrCodeOptions
            };

            ZXingQrCodeReader.OnScanResult += ZXing_OnScanResult;

            ScanContainer.Children.Add(ZXingQrCodeReader);

            ZXingQrCodeReader.IsAnalyzing = true;
            ZXingQrCodeReader.IsScanning = true;

            VistaBase.IsVisible = false;
            VistaScan.IsVisible = true;

            // One-shot timer: one second after the view starts, it reapplies the torch state;
            // returning false stops the timer from repeating.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!IsFrontCamera)
                {
                    ZXingQrCodeReader.IsTorchOn = IsFlashActive;
                }

                return false;
            });
        }

        /// <summary>
        /// Configuration for tablets: QR only, rear camera, inverted codes also tried.
        /// </summary>
        ZXing.Mobile.MobileBarcodeScanningOptions GetScanOptions()
        {
            // DelayBetweenAnalyzingFrames is in milliseconds, so at most about one frame every 2
            // seconds is decoded, which spaces out repeated reads of a code held in front of the
            // camera.
            return new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                UseFrontCameraIfAvailable = false,
                TryHarder = true,
                DelayBetweenAnalyzingFrames = 2000,
                DisableAutofocus = false,
                TryInverted = true,
                AutoRotate = false,
                UseNativeScanning = false,
                PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE }
            };
        }

        /// <summary>
        /// Phone detection handler. All work is queued on the main thread because it touches views
        /// and shows alerts.
        /// </summary>
        private void GoogleFireBase_OnScanResult(object sender, OnDetectedEventArg e)
        {
            Device.BeginInvokeOnMainThread(async () => {

                ActivityIndicator.IsRunning = true;
                string result = string.Empty;

                // Only the first detected barcode is used; any others in the same event are
                // ignored.
                result = e.BarcodeResults[0].DisplayValue;

                // Rejects an empty value or the literal "Unknown encoding" text, then resumes
                // scanning after the alert is closed.
                if (result.Equals("Unknown encoding") || String.IsNullOrEmpty(result))
                {
                    await DisplayAlert("Error", "Unknow QR message", "Ok");
                    Methods.SetIsScanning(true);
                    ActivityIndicator.IsRunning = false;
                    return;
                }

                //Mirar si la platilla de usuarios esta vacia
                if (App.AutorizedUsers == null)
                {
                    // With no authorized list loaded, no code can match, so the scan is refused
                    // with the error sound and a failure toast.
                    var player = CrossSimpleAudioPlayer.Current;
                    player.Load("nok.wav");
                    player.Play();

                    // Waits one second before scanning resumes.
                    Thread.Sleep(1000);

                    Methods.SetIsScanning(true);
                    ActivityIndicator.IsRunning = false;
                    DisplayDataHelper.ShowToast(false, false, this);
                    return;
                }

                //Posicionarme en el string del QR que tiene el codigo de usuario
                string[] lectura;
                string substringDecrypt = String.Empty;
                // When the saved "host" preference equals this particular value, the QR text is
                // treated as encrypted; with any other value or no preference, it is read as plain
                // text.
                if (Preferences.Get("host", "").Equals("alritec"))
                {
                    try
                    {
                        // Every space in the scanned text becomes '+' before it reaches
                        // CryptoHelper.Decrypt.
                        char[] ChainDecrypt = result.ToCharArray();
                        for (int i = 0; i < ChainDecrypt.Length; i++)
                        {
                            if (ChainDecrypt[i] == ' ')
                            {
                                ChainDecrypt[i] = '+';
                            }
                        }
                        substringDecrypt = CryptoHelper.Decrypt(new string(ChainDecrypt), "YOUR_DECRYPTION_KEY", "0000000000000000");
                        // The user code sits in the fourth '|' field after decryption. Example:
                        // "a|b|c|X/1234" gives lectura ["X", "1234"]. A decrypt failure or fewer
                        // than four fields drops into the catch.
                        lectura = substringDecrypt.Split('|')[3].Split('/');
                    }
                    catch
                    {
                        await DisplayAlert("Error", "QR no valido", "Ok");
                        Methods.SetIsScanning(true);
                        ActivityIndicator.IsRunning = false;
                        return;
                    }

                }
                else
                {
                    // Plain format: "X/1234" splits into ["X", "1234"], so the user code is
                    // lectura[1].
                    lectura = result.Split('/');
                }




                //Mirar si el codigo de usuario está en la base de datos
                bool isAuthorized = false;
                // Checks every entry without stopping at a match. The catch also covers text with
                // no '/', such as "1234": lectura then has one element, and lectura[1] throws.
                try
                {
                    foreach (string user in App.AutorizedUsers)
                    {
                        if (user.Equals(lectura[1]))
                        {
                            isAuthorized = true;
                        }
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "QRCode not recognized", "Ok");
                    Methods.SetIsScanning(true);
                    ActivityIndicator.IsRunning = false;
                    return;
                }

                //En caso de estar dar un pitido diferente y emitir un error
                if (!isAuthorized)
                {
                    var player = CrossSimpleAudioPlayer.Current;
                    player.Load("nok.wav");
                    player.Play();

                    ActivityIndicator.IsRunning = false;
                    DisplayDataHelper.ShowToast(false, isAuthorized, this);
                    await Task.Delay(1000);
                    Methods.SetIsScanning(true);
                    return;
                }

                //Si el codigo de usuario esta se guarda el marcaje en la base de datos
                if (App.IsOnline)
                {

                    // On success, the result panel shows NetworkHelper.NombreMarcaje and
                    // HoraMarcaje, read right after the save returns.
                    if (await SaveHelper.SaveClockingUserAsync(lectura[1]))
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("ok.wav");
                        player.Play();
                        ActivityIndicator.IsRunning = false;


                        VistaScan.IsVisible = false;
                        VistaResult.IsVisible = true;

                        QRCodeViewResult.BarcodeValue = NetworkHelper.NombreMarcaje;
                        ResultHora.Text = DisplayDataHelper.ShowDate(NetworkHelper.HoraMarcaje);
                        ResultLabel.Text = DisplayDataHelper.ShowName(NetworkHelper.NombreMarcaje);
                        // The result stays up for three seconds; scanning is only re-enabled once
                        // the scan panel is back.
                        await Task.Delay(3000);
                        VistaScan.IsVisible = true;
                        VistaResult.IsVisible = false;

                        Methods.SetIsScanning(true);
                    }
                    else
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("nok.wav");
                        player.Play();

                        Methods.SetIsScanning(true);
                        ActivityIndicator.IsRunning = false;
                        DisplayDataHelper.ShowToast(false, isAuthorized, this);
                    }

                }
                else
                {
                    // Offline saves return at once, and nothing from the server is available, so
                    // the panel shows a placeholder value, no name and the local time.
                    if (SaveHelper.SaveClockingUserOffline(lectura[1]))
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("ok.wav");
                        player.Play();
                        ActivityIndicator.IsRunning = false;

                        VistaScan.IsVisible = false;
                        VistaResult.IsVisible = true;

                        QRCodeViewResult.BarcodeValue = "To add online";
                        ResultLabel.Text = "";
                        // The "G" format gives the short date plus long time of the current
                        // culture.
                        ResultHora.Text = DateTime.Now.ToString("G");
                        await Task.Delay(3000);
                        VistaScan.IsVisible = true;
                        VistaResult.IsVisible = false;

                        Methods.SetIsScanning(true);
                    } else
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("nok.wav");
                        player.Play();

                        Methods.SetIsScanning(true);
                        ActivityIndicator.IsRunning = false;
                        DisplayDataHelper.ShowToast(false, isAuthorized, this);

                    }

                }
            });
        }

        /// <summary>
        /// Tablet handler. It mirrors the phone flow, but pauses the ZXing view itself and resumes
        /// it by setting IsScanning back to true.
        /// </summary>
        private void ZXing_OnScanResult(ZXing.Result scanResult)
        {
            Device.BeginInvokeOnMainThread(async () => {

                //Pausar el escaneo mientras se trata el código
                ZXingQrCodeReader.IsScanning = false;

                // The indicator stays on until a branch below switches it off.
                ActivityIndicator.IsRunning = true;
                string result = string.Empty;

                //Vibrar el teléfono o tablet
                Vibration.Vibrate();

                // The decoded text goes straight into the user lookup below.
                result = scanResult.Text;


                //Mirar si la platilla de usuarios esta vacia
                if (App.AutorizedUsers == null)
                {
                    var player = CrossSimpleAudioPlayer.Current;
                    player.Load("nok.wav");
                    player.Play();

                    // Waits one second before the view scans again.
                    Thread.Sleep(1000);

                    ZXingQrCodeReader.IsScanning = true;
                    ActivityIndicator.IsRunning = false;
                    DisplayDataHelper.ShowToast(false, false, this);
                    return;
                }


                //Mirar si el codigo de usuario está en la base de datos
                bool isAuthorized = false;
                string[] lectura;

                string substringDecrypt = String.Empty;
                // Same decoding as the phone handler: spaces become '+', the text is decrypted,
                // and the fourth '|' field is split on '/'.
                if (Preferences.Get("host", "").Equals("alritec"))
                {
                    try
                    {
                        char[] ChainDecrypt = result.ToCharArray();
                        for (int i = 0; i < ChainDecrypt.Length; i++)
                        {
                            if (ChainDecrypt[i] == ' ')
                            {
                                ChainDecrypt[i] = '+';
                            }
                        }
                        substringDecrypt = CryptoHelper.Decrypt(new string(ChainDecrypt), "YOUR_DECRYPTION_KEY", "0000000000000000");
                        lectura = substringDecrypt.Split('|')[3].Split('/');
                    }
                    catch
                    {
                        await DisplayAlert("Error", "QR no valido", "Ok");
                        ActivityIndicator.IsRunning = false;
                        ZXingQrCodeReader.IsScanning = true;
                        return;
                    }

                }
                else
                {
                    // Plain text splits on '/', and the user code is taken from the second part.
                    lectura = result.Split('/');
                }

                // An out-of-range lectura[1], or a null entry in the list, lands in the catch
                // below.
                try
                {
                    foreach (string user in App.AutorizedUsers)
                    {
                        if (user.Equals(lectura[1]))
                        {
                            isAuthorized = true;
                        }
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "QRCode not recognized", "Ok");
                    ZXingQrCodeReader.IsScanning = true;
                    ActivityIndicator.IsRunning = false;
                    return;
                }

                //En caso de estar dar un pitido diferente y emitir un error
                if (!isAuthorized)
                {
                    var player = CrossSimpleAudioPlayer.Current;
                    player.Load("nok.wav");
                    player.Play();

                    ZXingQrCodeReader.IsScanning = true;
                    ActivityIndicator.IsRunning = false;
                    DisplayDataHelper.ShowToast(false, isAuthorized, this);
                    return;
                }


                //Si el codigo de usuario esta se guarda el marcaje en la base de datos
                if (App.IsOnline)
                {
                    if (await SaveHelper.SaveClockingUserAsync(lectura[1]))
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("ok.wav");
                        player.Play();
                        ActivityIndicator.IsRunning = false;


                        VistaScan.IsVisible = false;
                        VistaResult.IsVisible = true;

                        QRCodeViewResult.BarcodeValue = NetworkHelper.NombreMarcaje;
                        ResultHora.Text = DisplayDataHelper.ShowDate(NetworkHelper.HoraMarcaje);
                        ResultLabel.Text = DisplayDataHelper.ShowName(NetworkHelper.NombreMarcaje);
                        await Task.Delay(3000);
                        VistaScan.IsVisible = true;
                        VistaResult.IsVisible = false;

                        // Analysis is switched back on together with scanning, after the
                        // three-second result display.
                        ZXingQrCodeReader.IsAnalyzing = true;
                        ZXingQrCodeReader.IsScanning = true;
                    }
                    else
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("nok.wav");
                        player.Play();
                        ActivityIndicator.IsRunning = false;
                        // A failed online save waits one second before the view resumes.
                        await Task.Delay(1000);
                        ZXingQrCodeReader.IsAnalyzing = true;
                        ZXingQrCodeReader.IsScanning = true;
                        DisplayDataHelper.ShowToast(false, isAuthorized, this);
                    }

                }
                else
                {
                    // Offline path: same display as the phone handler, with the placeholder value
                    // and local time.
                    if (SaveHelper.SaveClockingUserOffline(lectura[1]))
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("ok.wav");
                        player.Play();
                        ActivityIndicator.IsRunning = false;

                        VistaScan.IsVisible = false;
                        VistaResult.IsVisible = true;

                        QRCodeViewResult.BarcodeValue = "To add online";
                        ResultLabel.Text = "";
                        ResultHora.Text = DateTime.Now.ToString("G");
                        await Task.Delay(3000);
                        VistaScan.IsVisible = true;
                        VistaResult.IsVisible = false;

                        // Resumes only after the result panel has been hidden again.
                        ZXingQrCodeReader.IsAnalyzing = true;
                        ZXingQrCodeReader.IsScanning = true;
                    }
                    else
                    {
                        var player = CrossSimpleAudioPlayer.Current;
                        player.Load("nok.wav");
                        player.Play();

                        // A failed offline save resumes the view immediately, then shows the
                        // failure toast.
                        ZXingQrCodeReader.IsAnalyzing = true;
                        ZXingQrCodeReader.IsScanning = true;
                        ActivityIndicator.IsRunning = false;
                        DisplayDataHelper.ShowToast(false, isAuthorized, this);
                    }
                }


            });
        }

        /// <summary>
        /// Clears the App.isLoginPage flag each time this page becomes visible.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.isLoginPage = false;
        }


        /// <summary>
        /// Margins come from the physical display rather than the width and height passed in, so
        /// they depend only on screen size, idiom, platform and orientation.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Pixel size divided by density gives device-independent units. Example: 1536 px at
            // density 2 gives 768.
            var realWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            var realHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

            //El tamaño de la tablet IOS es distinto al de android o móvil, por ello se aplican marges diferentes
            if (Device.Idiom == TargetIdiom.Tablet)
            {

                // iOS tablets: widths strictly between 500 and 950 get the smaller margin, and
                // widths above 950 get the larger one. Exactly 950, or 500 and below, keeps the
                // previous margin.
                if (Device.RuntimePlatform == "iOS")
                {
                    if (realWidth > 500 && realWidth < 950)
                    {
                        // Thickness(h, v) applies h to the left and right sides and v to the top
                        // and bottom.
                        Vista.Margin = new Thickness(150, 180);
                    }
                    else if (realWidth > 950)
                    {
                        Vista.Margin = new Thickness(240, 400);
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {

                    // Android tablets choose by orientation, then by the shorter side against 810.
                    // A square display matches neither branch and keeps its margin.
                    if (realWidth > realHeight) //Landscape
                    {
                        if (realHeight < 810)
                        {
                            Vista.Margin = new Thickness(350, 100);//Galaxy tab A
                        }
                        else
                        {
                            Vista.Margin = new Thickness(600, 125);
                        }
                    }
                    else if (realWidth < realHeight)
                    {
                        if (realWidth < 810)
                        {
                            Vista.Margin = new Thickness(175, 310);//Galaxy tab A
                        }
                        else
                        {
                            Vista.Margin = new Thickness(175, 610);
                        }
                    }

                }
            }
            else
            {
                // iOS phones step by height. Example: 812 gets 210, while 805 falls to the final
                // branch and gets 240, since 800 to 810 matches no earlier branch.
                if (Device.RuntimePlatform == "iOS")
                {
                    if (realHeight < 700)
                    {
                        Vista.Margin = new Thickness(50, 150);
                    }
                    else if (realHeight < 800)
                    {
                        Vista.Margin = new Thickness(50, 180);
                    }
                    else if (realHeight > 810 && realHeight < 825)
                    {
                        Vista.Margin = new Thickness(50, 210);
                    }
                    else
                    {
                        Vista.Margin = new Thickness(50, 240);
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // Android phones: exactly 825 or 900 match no branch, and the previous margin
                    // is kept.
                    if (realHeight < 825)
                    {
                        Vista.Margin = new Thickness(50, 140);
                    }
                    else if (realHeight > 825 && realHeight < 900)
                    {
                        Vista.Margin = new Thickness(50, 180);
                    }
                    else if (realHeight > 900)
                    {
                        Vista.Margin = new Thickness(50, 240);
                    }
                }
            }


        }

        /// <summary>
        /// While the scan panel is showing, back replaces this page with a fresh MarkingPage
        /// inserted beneath it and pops this one. The new constructor also reassigns App.markPage.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
           
            if (VistaScan.IsVisible)
            {
                this.Navigation.InsertPageBefore(new MarkingPage(), this);
                // The pop is started without awaiting it.
                this.Navigation.PopAsync();
            }

            // Always returns true, so the default back handling never runs; from the base panel,
            // pressing back does nothing.
            return true;
        }

    }
}
