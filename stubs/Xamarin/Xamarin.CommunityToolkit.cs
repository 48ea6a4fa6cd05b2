// Stand-in for Xamarin.CommunityToolkit: the toast, written to standard output as one line.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public Color Foreground { get; set; }
        public Font Font { get; set; }
        public string Message { get; set; }
    }

    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; }
        public TimeSpan Duration { get; set; }
        public double CornerRadius { get; set; }
        public Color BackgroundColor { get; set; }
        public bool IsRtl { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        /// <summary>
        /// Only the message is used, printed on one line; the library shows a styled toast for
        /// Duration.
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement element, ToastOptions options)
        {
            Console.WriteLine("[toast] " + options.MessageOptions.Message.Replace("\n", " "));
            return Task.CompletedTask;
        }
    }
}
