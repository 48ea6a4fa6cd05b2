/*
 * Records clock-ins and keeps the login details for later sessions. Each clocking builds a Mark
 * stamped with the current local time and a Login for the given user code, copying company and
 * device fields from App.StaticLogin. When online, both are sent through NetworkHelper in
 * login-then-mark order. Otherwise, or when SaveClockingUserOffline is called, they are inserted
 * into local storage and an offline toast is shown on App.markPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CheckPoint.Models;
using Xamarin.Essentials;

namespace CheckPoint.Helpers
{
    public static class SaveHelper
    {
        public static bool isLogged = false;

        public static void SaveLoginDataForNextTime(string host, string user, string pass)
        {
            Preferences.Set("host", host);
            Preferences.Set("user", user);
            // Wait blocks until the password is stored, so a failure surfaces here as an
            // AggregateException.
            SecureStorage.SetAsync("password", pass).Wait();
        }

        /// <summary>
        /// hora uses yyyyMMddHHmmss: fourteen digits whose characters 8–11 are the hour and minute
        /// that DisplayDataHelper.ShowDate reads back.
        /// </summary>
        public async static Task<Boolean> SaveClockingUserAsync(string userCode)
        {
            //objeto marcaje
            Mark mark = new Mark()
            {
                hora = DateTime.Now.ToLocalTime().ToString("yyyyMMddHHmmss"),
                inputs = new Dictionary<string, string>
                {
                    ["incidencia"] = "0"
                },
                geo = "0,0",
                sentido = ""
            };

            //objeto login
            var login = new Login()
            {
                empresa = App.StaticLogin.empresa,
                usuario = userCode,
                clave = "",
                device_id = "app=2",
                platform = App.StaticLogin.platform,
                app_version = App.StaticLogin.app_version,
                device_version = App.StaticLogin.device_version,
                language = App.StaticLogin.language,
                country = App.StaticLogin.country
            };

            //Si esta activado el internet
            if (App.IsOnline == true)
            {
                //Envio peticiones
                if (!await NetworkHelper.SendRequestServerLoginAsync(login))
                    return false;
                // The mark is sent only after the login succeeds, because it uses the session
                // cookies that login set.
                if (!await NetworkHelper.SendRequestServerMark(mark))
                    return false;

                // Returns true only when both requests succeed; the first failure returns false
                // without sending or storing anything else.
                return true;
            }
            //Si no lo está
            else
            {
                //Guardo los datos
                Login.InsertForStorage(login);
                // False is returned after storing, so a caller sees the same value for
                // saved-locally as for a failed send.
                Mark.Insert(mark);

                DisplayDataHelper.ShowOfflineToast(App.markPage);

                return false;
            }     
        }
        /// <summary>
        /// Stores regardless of App.IsOnline and sets offline on the mark; true means both inserts
        /// completed.
        /// </summary>
        public static Boolean SaveClockingUserOffline(string userCode)
        {
            //objeto marcaje
            Mark mark = new Mark()
            {
                hora = DateTime.Now.ToLocalTime().ToString("yyyyMMddHHmmss"),
                inputs = new Dictionary<string, string>
                {
                    ["incidencia"] = "0"
                },
                geo = "0,0",
                sentido = "",
                offline = true
            };


            //objeto login
            var login = new Login()
            {
                empresa = App.StaticLogin.empresa,
                usuario = userCode,
                clave = "",
                device_id = "app=2",
                platform = App.StaticLogin.platform,
                app_version = App.StaticLogin.app_version,
                device_version = App.StaticLogin.device_version,
                language = App.StaticLogin.language,
                country = App.StaticLogin.country
            };


            //Guardo los datos
            try
            {
                Login.InsertForStorage(login);
                Mark.Insert(mark);

                // The toast appears only after both inserts succeed, and an exception from either
                // insert returns false without a toast.
                DisplayDataHelper.ShowOfflineToast(App.markPage);

                return true;
            }
            catch { return false; }
        }
    }
}
