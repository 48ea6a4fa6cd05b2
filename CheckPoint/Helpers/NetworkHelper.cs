/*
 * Talks to the clocking gateway over HTTP and tracks whether the device is online. App.IsOnline is
 * kept in step with the platform's connectivity, both on demand and through a change event that
 * toasts only on transitions. Clocking a user is a two-step exchange that shares one static cookie
 * container: SendRequestServerLoginAsync replaces the container and logs in, and
 * SendRequestServerMark must follow so its POST carries the session cookies that login received.
 * MakeLoginRequest is a separate login that returns account data and uses no cookies. Every
 * request posts JSON with a one-minute timeout.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CheckPoint.Languages;
using CheckPoint.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CheckPoint.Helpers
{
    public class NetworkHelper
    {
        /// <summary>
        /// Shared by the login and mark requests, and replaced on each login so that only the
        /// newest session's cookies are sent.
        /// </summary>
        private static CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Set to the name returned by the last successful marking login.
        /// </summary>
        public static string NombreMarcaje = String.Empty;
        /// <summary>
        /// Holds the time of the last mark attempted; it is set before the send, so it keeps that
        /// value even when sending fails.
        /// </summary>
        public static string HoraMarcaje = String.Empty;
        public static bool IsLogged = false;
        /* the gateway's address: setting CHECKPOINT_GATEWAY, else the company's */
        private static string GatewayAddress => Environment.GetEnvironmentVariable("CHECKPOINT_GATEWAY") ?? "https://gateway.example:81";
        /// <summary>
        /// Each construction subscribes the static handler again and records the current connection
        /// state.
        /// </summary>
        public NetworkHelper()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            CheckAndSetStatus();
        }

        static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                // Comparing with App.IsOnline means repeated events reporting the same state
                // change nothing and show no second toast.
                if (!App.IsOnline)
                {
                    App.IsOnline = true;
                    DisplayDataHelper.ShowConnectionToast(true, Application.Current.MainPage);
                }
            }
            else
            {
                if (App.IsOnline)
                {
                    App.IsOnline = false;
                    DisplayDataHelper.ShowConnectionToast(false, Application.Current.MainPage);
                }
            }
        }

        /// <summary>
        /// Any access level below full internet, such as local-only or constrained, counts as
        /// offline.
        /// </summary>
        public static bool CheckAndSetStatus()
        {
            //No internet connection
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                App.IsOnline = false;
                return false;
            }
            else
            {
                App.IsOnline = true;
                return true;
            }
        }

        public static async Task<DatosLogin> MakeLoginRequest(Login login)
        {
            //En un primer contacto realiza el login solo para obtener el ticket
            Uri requestUri = new Uri(GatewayAddress + "/login");
            using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromMinutes(1) })
            {
                StringContent stringContent = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                try
                {
                    HttpResponseMessage response = await client.PostAsync(requestUri, stringContent);

                    // A 200 response is read as DatosLogin. Any other status shows the
                    // invalid-data alert and returns null, while a thrown exception returns null
                    // with no alert, so callers get null in both cases.
                    if (response.StatusCode == HttpStatusCode.OK)
                        return JsonConvert.DeserializeObject<DatosLogin>(await response.Content.ReadAsStringAsync());

                    else
                    {
                        // The ?? fallbacks give DisplayAlert empty strings if a localized text is
                        // missing.
                        await Application.Current.MainPage.DisplayAlert(
                                        LoginPageText.InvalidDataTitle ?? "",
                                        LoginPageText.InvalidDataDescription ?? "",
                                        LoginPageText.AllertConfirm ?? "");
                        return null;
                    }
                }
                catch // Here should catch the exception if there is no internet connection or Timeout
                {
                    return null;
                }
            }
        }

        public static async Task<Boolean> SendRequestServerLoginAsync(Login login)
        {
            //Inicializo de nuevo la cookie container para que no me valide con los anteriores datos
            cookies = new CookieContainer();
            // The handler is bound to the new container so that cookies the server sets on login
            // are stored where SendRequestServerMark will read them.
            HttpClientHandler httpHandler = new HttpClientHandler { CookieContainer = cookies, UseCookies = true };

            Uri requestUri = new Uri(GatewayAddress + "/Login");
            using (HttpClient client = new HttpClient(httpHandler) { Timeout = TimeSpan.FromMinutes(1) })
            {
                StringContent stringContent = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                try
                {
                    HttpResponseMessage response = await client.PostAsync(requestUri, stringContent);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var responseLogin = JsonConvert.DeserializeObject<DatosLoginMarcaje>(content);
                        // If the body deserializes to null, reading nombre throws inside the try,
                        // which ends in the error alert and a false result.
                        NombreMarcaje = responseLogin.nombre;
                        
                        return true;
                      
                    }else
                        return false;
                }
                catch (Exception ex)
                {
                    // Exceptions, including timeouts and lost connections, show their message in
                    // an alert before returning false, whereas a non-200 status returns false
                    // without any alert.
                    await Application.Current.MainPage.DisplayAlert("ERROR", ex.Message, "OK");
                    return false;
                }
            }
        }

        public static async Task<Boolean> SendRequestServerMark(Mark mark)
        {
            //Con las cookies obtenidas en el login envio los datos de marcaje
            HttpClientHandler httpHandler = new HttpClientHandler { UseCookies = true, CookieContainer = cookies };
            // Posting to /Mark relies on the cookies left by the preceding
            // SendRequestServerLoginAsync; if no login has run yet, the container is empty.
            Uri requestUri = new Uri(GatewayAddress + "/Mark");
            using (HttpClient client = new HttpClient(httpHandler) { Timeout = TimeSpan.FromMinutes(1) })
            {
                StringContent stringContent = new StringContent(JsonConvert.SerializeObject(mark), Encoding.UTF8, "application/json");

                HoraMarcaje = mark.hora;
                try
                {
                    HttpResponseMessage response = await client.PostAsync(requestUri, stringContent);

                    // Only a 200 status counts as a stored mark, and the response body is not
                    // read.
                    if (response.StatusCode == HttpStatusCode.OK)
                        return true;
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("ERROR", ex.Message, "OK");
                    return false;
                }
            }
        }
    }
}
