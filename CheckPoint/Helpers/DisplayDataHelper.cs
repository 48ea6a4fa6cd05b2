/*
 * Formats values for display and shows short toasts on Xamarin pages using the Community Toolkit.
 * ShowDate reads the hour and minute out of a 14-digit timestamp string like the one SaveHelper
 * builds, and ShowName reorders a comma-separated name. Each toast method builds a ToastOptions
 * with white text, rounded corners and a two-second duration, changing only the text, font size
 * and background. They are async void, so callers cannot await them, and the toast finishes on its
 * own after the call returns.
 */
using System;
using CheckPoint.Languages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CheckPoint.Helpers
{
    public static class DisplayDataHelper
    {
        /// <summary>
        /// Characters 8–9 are taken as the hour and 10–11 as the minute, which matches the
        /// yyyyMMddHHmmss layout. An input shorter than 12 characters throws from Substring, and a
        /// non-numeric hour throws from Convert.ToInt32.
        /// </summary>
        public static string ShowDate(string dataBrute)
        {
            var hours = dataBrute.Substring(8, 2);
            var min = dataBrute.Substring(10, 2);

            var hourNumber = Convert.ToInt32(hours);
            var period = " AM";

            // The hour stays in 24-hour form and only the suffix changes: "1430" at those
            // positions gives "14:30 PM", and "0905" gives "09:05 AM".
            if (hourNumber >= 12)
                period = " PM";
            
            var dataCompleta = hours + ":" + min + period;

            return dataCompleta;
        }

        public static string ShowName(string nameComplete)
        {
            // "Smith,John" splits into two parts and returns "John Smith". Text without a comma
            // comes back unchanged, and any parts after the second are dropped.
            var name = nameComplete.Split(',');
            if (name.Length > 1 && name[1] != null)
                return name[1] + " " + name[0];

            return name[0];
        }

        public static async void ShowToast(bool isOK, bool isAuthorised, ContentPage view)
        {
            Color backgroundColor;
            string message = string.Empty;

            // Branch order matters: a successful authorised mark is green, and otherwise the
            // stored "host" preference is checked before the flags. For that one host, every
            // failure shows the orange not-authorised message and never the red one.
            if (isAuthorised && isOK)
            {
                backgroundColor = Color.Green;
                message = ToastAndNotificationText.CorrectMark;
            }
            else if(Preferences.Get("host", "").Equals("alritec"))
            {
                backgroundColor = Color.Orange;
                message = ToastAndNotificationText.NotAuthorizedUser;
            }
            else if(!isAuthorised && !isOK)
            {
                backgroundColor = Color.Red;
                message = ToastAndNotificationText.IncorrectMark;
            }
            else
            {
                // Reached when exactly one of the two flags is true.
                backgroundColor = Color.Orange;
                message = ToastAndNotificationText.NotAuthorizedUser;
            }
            var options = new ToastOptions
            {
                MessageOptions = new MessageOptions
                {
                    Foreground = Color.White,
                    Font = Font.SystemFontOfSize(24),
                    Message = message
                },
                Duration = TimeSpan.FromMilliseconds(2000),
                CornerRadius = 15,
                BackgroundColor = backgroundColor,
                IsRtl = false
            };

            await view.DisplayToastAsync(options);
        }

        public static async void ShowOfflineToast(ContentPage view)
        {
            var options = new ToastOptions
            {
                MessageOptions = new MessageOptions
                {
                    Foreground = Color.White,
                    Font = Font.SystemFontOfSize(24),
                    Message = ToastAndNotificationText.LocallySavedData
                },
                CornerRadius = 15,
                Duration = TimeSpan.FromMilliseconds(2000),
                BackgroundColor = Color.Orange,
                IsRtl = false
            };

            await view.DisplayToastAsync(options);
        }

        public static async void ShowConnectionToast(Boolean isOnline, Page view)
        {
            string message = string.Empty;

            if (isOnline)
            {
                message = ToastAndNotificationText.ReturnOnline;
            }
            else
            {
                message = ToastAndNotificationText.LostConnection;
            }

            var options = new ToastOptions
            {
                MessageOptions = new MessageOptions
                {
                    Foreground = Color.White,
                    Font = Font.SystemFontOfSize(20),
                    Message = message
                },
                CornerRadius = 15,
                Duration = TimeSpan.FromMilliseconds(2000),
                BackgroundColor = Color.FromHex("#80000000"),
                IsRtl = false
            };

            // The target page comes from App.isLoginPage, which chooses between App.loginPage and
            // App.markPage, so the toast lands on whichever of those the app marks as current.
            if (App.isLoginPage)
                await App.loginPage.DisplayToastAsync(options);
            else
                await App.markPage.DisplayToastAsync(options);
        }

        public static async void ShowSyncToast(ContentPage view, int succes, int fail)
        {
            var options = new ToastOptions
            {
                MessageOptions = new MessageOptions
                {
                    Foreground = Color.White,
                    Font = Font.SystemFontOfSize(18),
                    Message = ToastAndNotificationText.SyncCompleted + "\n -" + ToastAndNotificationText.CorrectMarks + " " + succes + "\n -" + ToastAndNotificationText.IncorrectMarks + " " + fail
                },
                Duration = TimeSpan.FromMilliseconds(2000),
                BackgroundColor = Color.FromHex("#80000000"),
                CornerRadius = 15,
                IsRtl = false
            };

            await view.DisplayToastAsync(options);
        }
    }
}
