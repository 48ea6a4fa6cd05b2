/*
 * Login is the body sent for a sign-in, built by CreateLogin from the typed company host, user and
 * password plus the device's model, platform, versions and current culture. Its static methods
 * persist logins as JSON through Storage under two keys: "login" holds the one signed-in manager,
 * and "loginStorage" is a list that grows by one entry per queued login.
 */
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;

namespace CheckPoint.Models
{
    public class Login
    {
        #region Properties

        public string empresa { get; set; }
        public string usuario { get; set; }
        public string clave { get; set; }
        public string device_id { get; set; }
        public string platform { get; set; }
        public string app_version { get; set; }
        public string device_version { get; set; }
        public string language { get; set; }
        public string country { get; set; }

        #endregion

        #region Static Methods

        public static Login CreateLogin(string user, string host, string pass)
        {
            return new Login
            {
                empresa = host,
                usuario = user,
                clave = pass,
                device_id = DeviceInfo.Model,
                platform = DeviceInfo.Platform.ToString(),
                app_version = AppInfo.VersionString,
                device_version = DeviceInfo.VersionString,
                language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
                country = RegionInfo.CurrentRegion.TwoLetterISORegionName
            };
        }

        /* the signed-in manager's login, kept for the offline sign-in; its password is kept in secure storage */
        public static void Insert(Login login)
        {
            // A shallow copy, so blanking the password on it leaves the caller's Login, which may
            // still be used to sign in, unchanged.
            var kept = (Login)login.MemberwiseClone();
            kept.clave = "";
            Storage.Save("login", kept);
        }

        /// <summary>
        /// Gives null when nothing was saved, since a missing key reads as JSON null.
        /// </summary>
        public static Login Get() => Storage.Load<Login>("login");

        /* the logins queued with the offline marks */
        public static void InsertForStorage(Login login) => Storage.Add("loginStorage", login);

        public static List<Login> GetAll() => Storage.LoadList<Login>("loginStorage");

        public static void DeleteAll() => Storage.Save("loginStorage", null);

        #endregion
    }
}
