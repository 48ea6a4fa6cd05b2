using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Hosting;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CheckPoint.Tests
{
    /// <summary>
    /// The app started through MainActivity on the device host, against the gateway stand-in on a free loopback port
    /// </summary>
    public class Kiosk
    {
        private readonly StringWriter output = new StringWriter();
        private readonly DeviceHost device;

        /* the tests' preferences stay apart from the device host's */
        [ModuleInitializer]
        internal static void KeepPreferencesApart() =>
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "checkpoint-tests"));

        /// <summary>
        /// One gateway serves every test. Port 0 lets the system pick a free port. Urls gives the
        /// real address only after Start, and the app reads it from CHECKPOINT_GATEWAY.
        /// </summary>
        static Kiosk()
        {
            var gateway = Gateway.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            gateway.Start();
            Environment.SetEnvironmentVariable("CHECKPOINT_GATEWAY", gateway.Urls.First());
        }

        /* a new start of the app; a new device has its preferences empty */
        public Kiosk(bool tablet = false, bool newDevice = true)
        {
            // newDevice: false keeps both stores, so a second Kiosk acts as a restart of the same
            // device.
            if (newDevice)
            {
                Preferences.Clear();
                SecureStorage.RemoveAll();
            }
            /* the last start's toasts go to its own output */
            Connectivity.Switch(NetworkAccess.Internet);
            // Console is process-wide, which is why tests never run in parallel. The device host
            // is made after this so its startup output lands in Started.
            Console.SetOut(output);
            device = new DeviceHost(tablet);
        }

        public string Started => output.ToString();

        /* the user's actions; what the app printed meanwhile */
        public string Do(params string[] actions)
        {
            // Output only grows, so everything past this length was printed by these actions.
            var start = output.ToString().Length;
            foreach (var action in actions)
            {
                device.Do(action);
            }
            return output.ToString().Substring(start);
        }

        public string SignIn(string host, string user, string password) =>
            Do("type Host " + host, "type User " + user, "type Password " + password, "tap Login");

        /* a badge encrypted as the "alritec" company's */
        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                // SHA-256 of the key text gives 32 bytes, so this is AES-256 with CBC and the
                // default PKCS7 padding. CryptoHelper.Decrypt must be given the same key and IV
                // text to read these badges.
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("YOUR_DECRYPTION_KEY"));
                aes.IV = Encoding.UTF8.GetBytes("0000000000000000");
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
            }
        }
    }
}
