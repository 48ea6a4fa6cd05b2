/*
 * End-to-end tests: each builds a Kiosk, which launches the app through MainActivity and the
 * device host, sends it the host's text actions and returns the printed lines, then checks them
 * for pages, alerts, toasts, sounds and the marks the gateway recorded. The tests use newDevice:
 * false to start again over what the previous kiosk stored, which is how remembered credentials
 * and offline data are checked.
 */
using System.Linq;
using CheckPoint.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CheckPoint.Tests
{
    /// <summary>
    /// The jobs, each through MainActivity and the device host's actions
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_ShowsTheLoginPageWithTheVersion()
        {
            var kiosk = new Kiosk();

            // Started holds what launch printed, so the first page must be the login page.
            Assert.StartsWith("[page] LoginPage", kiosk.Started);
            Assert.Contains("label: Version 1.0", kiosk.Do("screen"));
        }

        [Fact]
        public void LoginButton_IsEnabledOnlyWithTheThreeFields()
        {
            var kiosk = new Kiosk();

            // Login stays disabled with only host and user typed, enables once the password is
            // added, and disables again when "type User" with no text empties the user entry.
            Assert.Contains("button Login (disabled)", kiosk.Do("type Host acme", "type User jefe", "screen"));
            // The newline proves that no " (disabled)" follows the button text.
            Assert.Contains("button Login\n", kiosk.Do("type Password 1234", "screen"));
            Assert.Contains("button Login (disabled)", kiosk.Do("type User", "screen"));
        }

        [Fact]
        public void SignInOnline_OpensTheMarkingPage_AndStoresLoginAndEmployees()
        {
            var kiosk = new Kiosk();

            // An online sign-in stores the manager under "login" with the password blanked, keeps
            // the employee codes for offline use and sets the geolocation preference.
            Assert.Contains("[page] MarkingPage", kiosk.SignIn("acme", "jefe", "1234"));
            Assert.Equal("jefe", Login.Get().usuario);
            Assert.Contains("E001", LogoClass.GetList());
            Assert.Equal("*", Preferences.Get("geolocation", ""));
            /* the password is in secure storage only */
            Assert.Equal("", Login.Get().clave);
            Assert.Null(Preferences.Get("password", null));
        }

        [Fact]
        public void SignInOnline_WrongPasswordOrNoManager_StaysOnTheLoginPage()
        {
            var kiosk = new Kiosk();

            var wrong = kiosk.SignIn("acme", "jefe", "9999");
            Assert.Contains("[alert] Invalid data", wrong);
            // Joining the second result lets one assertion show that neither the wrong password
            // nor a non-manager user leaves the login page.
            Assert.DoesNotContain("[page]", wrong + kiosk.SignIn("acme", "ventas", "5678"));
        }

        [Fact]
        public void RememberCredentials_ComeBackOnTheNextStart_OnlyWhenChecked()
        {
            var kiosk = new Kiosk();
            // With the box ticked, a restart over the same storage shows the user and the password
            // masked to its four characters; without it the user entry comes back empty, as the
            // trailing newline proves.
            kiosk.Do("tap Remember credentials");
            kiosk.SignIn("acme", "jefe", "1234");
            Assert.Contains("entry User: jefe\n  entry Password: ****", new Kiosk(newDevice: false).Do("screen"));

            kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");
            Assert.Contains("entry User: \n", new Kiosk(newDevice: false).Do("screen"));
        }

        [Fact]
        public void PhoneScan_OfAnAuthorizedBadge_IsMarkedAtTheGateway()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");

            // A phone scan reads company/code; the app plays ok.wav, shows the time as hh:mm AM/PM
            // and the name given-name first, while the gateway records the session's company, code
            // and surname-first name.
            var shown = kiosk.Do("tap Scan", "scan acme/E002", "screen");
            Assert.Contains("[sound] ok.wav", shown);
            Assert.Matches(@"label: \d\d:\d\d [AP]M", shown);
            Assert.Contains("Ana Martin", shown);
            Assert.Contains(Gateway.Marks, m => m.StartsWith("[mark] acme E002 Martin, Ana"));
        }

        [Fact]
        public void PhoneScan_OfAWrongBadge_TellsWhy_AndReadsTheNext()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");
            kiosk.Do("tap Scan");

            // E999 is not an authorized code, and "wait 2" covers what the app does on a timer
            // after the failure. A code without a company part and an empty code give different
            // alerts; the last scan succeeding shows scanning is turned back on after each
            // failure, since the camera ignores codes while it is off.
            Assert.Contains("[sound] nok.wav\n[toast] Incorrect mark", kiosk.Do("scan acme/E999", "wait 2"));
            Assert.Contains("[alert] Error: QRCode not recognized", kiosk.Do("scan E001"));
            Assert.Contains("[alert] Error: Unknow QR message", kiosk.Do("scan "));
            Assert.Contains("[sound] ok.wav", kiosk.Do("scan acme/E001"));
        }

        [Fact]
        public void SignInOffline_OnlyAsTheLastManager_WithTheSamePassword()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");
            // Clearing the shared list lets the final assertion prove that the offline sign-in
            // reloads it from storage.
            App.AutorizedUsers = null;
            kiosk = new Kiosk(newDevice: false);
            // These two attempts fail at the gateway while still online; offline, only the last
            // signed-in manager with the same password gets through.
            kiosk.SignIn("acme", "jefe", "9999");
            kiosk.SignIn("acme", "ventas", "5678");
            kiosk.Do("network off");

            Assert.Contains("[alert] Offline not available", kiosk.SignIn("acme", "ventas", "5678"));
            Assert.Contains("[alert] Offline not available", kiosk.SignIn("acme", "jefe", "9999"));
            Assert.Contains("[page] MarkingPage", kiosk.SignIn("acme", "jefe", "1234"));
            Assert.Contains("E003", App.AutorizedUsers);
        }

        [Fact]
        public void OfflineMarks_AreKept_ThenSentWhenTheLoginPageAppearsOnline()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");
            kiosk.Do("tap Scan");

            // Each "wait 4" lets timer-driven toasts finish, since settling does not wait for
            // timers. Both offline scans are queued and the barcode shows the offline text.
            var offline = kiosk.Do("network off", "scan acme/E003", "screen", "wait 4", "scan acme/E001", "wait 4");
            Assert.Contains("[toast] Connection lost", offline);
            Assert.Contains("[toast] No connection: mark saved on the device", offline);
            Assert.Contains("barcode: To add online", offline);
            Assert.Equal(2, Mark.Get().Count);

            var marks = Gateway.Marks.Count;
            // Going online and logging out brings back the login page, whose appearance sends the
            // queued marks: the gateway gains exactly two and both queues end empty.
            var synced = kiosk.Do("network on", "tap logout", "wait 2");
            Assert.Contains("[toast] Back online", synced);
            Assert.Contains("[page] LoginPage", synced);
            Assert.Contains("[toast] Sync completed  -Correct marks: 2  -Incorrect marks: 0", synced);
            Assert.Equal(marks + 2, Gateway.Marks.Count);
            Assert.Empty(Mark.Get());
            Assert.Empty(Login.GetAll());
        }

        [Fact]
        public void Sync_KeepsTheMarksNotSent_AndALoginWithoutMarkBreaksNothing()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");
            foreach (var usuario in new[] { "E001", "E999", "E002" })
            {
                // Logins and marks pair by order: E001 with the first mark succeeds, E999 with the
                // second fails and both stay queued, and E002, having no mark, is dropped without
                // counting either way.
                Login.InsertForStorage(new Login { empresa = "acme", usuario = usuario, clave = "", device_id = "app=2" });
            }
            Mark.Insert(new Mark { hora = "20261211080000" });
            Mark.Insert(new Mark { hora = "20261211080100" });

            Assert.Contains("[toast] Sync completed  -Correct marks: 1  -Incorrect marks: 1", kiosk.Do("tap logout", "wait 2"));
            Assert.Equal("E999", Login.GetAll().Single().usuario);
            Assert.Equal("20261211080100", Mark.Get().Single().hora);
        }

        [Fact]
        public void TabletScan_GoesThroughZXing_ToTheGateway()
        {
            // The tablet idiom gives the ZXing scanner view, and a scan there also vibrates.
            var kiosk = new Kiosk(tablet: true);
            kiosk.SignIn("acme", "jefe", "1234");

            var shown = kiosk.Do("tap Scan", "scan acme/E003", "screen");
            Assert.Contains("[vibrate]", shown);
            Assert.Contains("[sound] ok.wav", shown);
            Assert.Contains("Jorge Sanz", shown);
            Assert.Contains(Gateway.Marks, m => m.StartsWith("[mark] acme E003"));
        }

        [Fact]
        public void AlritecBadges_AreDecrypted()
        {
            var kiosk = new Kiosk();
            // This company's badges must decrypt to four pipe-separated fields ending in
            // company/code: a plain code and an encrypted bare code are refused, while a full one
            // is accepted even with its plus signs turned to spaces.
            kiosk.SignIn("alritec", "admin", "alri");
            kiosk.Do("tap Scan");

            Assert.Contains("[alert] Error: QR no valido", kiosk.Do("scan alritec/A101"));
            Assert.Contains("[alert] Error: QR no valido", kiosk.Do("scan " + Kiosk.Encrypt("alritec/A101")));
            Assert.Contains("[sound] ok.wav", kiosk.Do("scan " + Kiosk.Encrypt("1|Puig, Laia|401|alritec/A101").Replace('+', ' ')));
            Assert.Contains(Gateway.Marks, m => m.StartsWith("[mark] alritec A101 Puig, Laia"));
        }

        [Fact]
        public void Flash_SwapsTheIcons_AndTheTorchFollows()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");

            // Tapping either flash icon makes it active and the other one disabled; the torch
            // takes that state when scanning starts, and it prints only on a change.
            Assert.Contains("image button flashonactive.png\n  image button flashoffdisable.png", kiosk.Do("tap flashondisable", "screen"));
            Assert.Contains("image button flashondisable.png\n  image button flashoffactive.png", kiosk.Do("tap flashoffdisable", "screen"));
            Assert.Contains("[torch] on", kiosk.Do("tap flashondisable", "tap Scan"));
        }

        [Fact]
        public void BackWhileScanning_GivesAFreshMarkingPage()
        {
            var kiosk = new Kiosk();
            kiosk.SignIn("acme", "jefe", "1234");

            // Back while scanning leaves a marking page with Scan showing, and the stack of two,
            // login page and marking page, shows that no extra page was pushed.
            var shown = kiosk.Do("tap Scan", "back", "screen");
            Assert.Contains("[page] MarkingPage", shown);
            Assert.Contains("button Scan", shown);
            Assert.Equal(2, Application.Current.MainPage.Navigation.NavigationStack.Count);
        }
    }
}
