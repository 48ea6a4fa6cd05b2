// Stand-in for the Android device: launches the app's MainActivity as Android does, then takes the user's actions,
// one a line, from standard input: type, tap, scan, network, back, screen, wait. `--tablet` gives the tablet idiom.
// What the app shows is printed by the stand-ins, one line each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using GoogleVisionBarCodeScanner;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

public class DeviceHost
{
    private readonly MainThread main = new MainThread();

    public DeviceHost(bool tablet)
    {
        Xamarin.Forms.Device.Idiom = tablet ? TargetIdiom.Tablet : TargetIdiom.Phone;
        Connectivity.Switch(NetworkAccess.Internet);

        /* Android reads the launcher activity from the manifest that the Activity attributes make */
        var launcher = typeof(CheckPoint.Droid.MainActivity).Assembly.GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Do(() => new Instrumentation().CallActivityOnCreate((Activity)Activator.CreateInstance(launcher), null));
    }

    public static void Main(string[] args)
    {
        var host = new DeviceHost(args.Contains("--tablet"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Do(line);
        }
    }

    private static Page Page => ((NavigationPage)Application.Current.MainPage).CurrentPage;

    /* one action of the user's; returns once the app has settled */
    public void Do(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var text = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "type":
                var field = text.Split(' ', 2);
                Do(() => Find<Entry>(e => e.Placeholder == field[0], "entry " + field[0]).Text = field.Length > 1 ? field[1] : "");
                break;
            case "tap":
                Do(() => Tap(text));
                break;
            case "scan":
                Do(() => Scan(text));
                break;
            case "network":
                Do(() => Connectivity.Switch(text == "off" ? NetworkAccess.None : NetworkAccess.Internet));
                break;
            case "back":
                Do(() => Application.Current.MainPage.SendBackButtonPressed());
                break;
            case "screen":
                Do(Screen);
                break;
            case "wait":
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(text, CultureInfo.InvariantCulture)));
                main.Settle();
                break;
            default:
                Console.WriteLine("[host] actions: type, tap, scan, network, back, screen, wait");
                break;
        }
    }

    private void Do(Action action)
    {
        main.Post(_ => action(), null);
        main.Settle();
    }

    #region Actions

    private static void Tap(string text)
    {
        var target = Find<View>(v =>
            v is Button button && button.Text == text
            || v is ImageButton image && Path.GetFileNameWithoutExtension(image.Source) == Path.GetFileNameWithoutExtension(text)
            || v.GestureRecognizers.Count > 0 && Visible(v).OfType<Label>().Any(l => l.Text == text), "tap " + text);

        /* a disabled button does nothing */
        if (!target.IsEnabled)
            return;

        var command = target is Button b ? b.Command : target is ImageButton i ? i.Command : target.GestureRecognizers.OfType<TapGestureRecognizer>().First().Command;
        // The command always runs with a null parameter. Xamarin.Forms would pass the button's
        // CommandParameter.
        command?.Execute(null);
    }

    private static void Scan(string code)
    {
        var camera = Find<View>(v => v is CameraView || v is ZXingScannerView, "camera");
        if (camera is CameraView phone)
            phone.See(code);
        else
            ((ZXingScannerView)camera).See(code);
    }

    private static void Screen()
    {
        Console.WriteLine("[screen] " + Page.GetType().Name);
        foreach (var element in Visible(Page))
        {
            var shown = element switch
            {
                Label label when !string.IsNullOrEmpty(label.Text) => "label: " + label.Text,
                Entry entry => "entry " + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text),
                Button button => "button " + button.Text + (button.IsEnabled ? "" : " (disabled)"),
                CheckBox box => "check box " + (box.IsChecked ? "on" : "off"),
                ImageButton image => "image button " + image.Source,
                ZXingBarcodeImageView barcode => "barcode: " + barcode.BarcodeValue,
                CameraView or ZXingScannerView => "camera",
                _ => null
            };
            if (shown != null)
                Console.WriteLine("  " + shown);
        }
    }

    /* what a person can see: the current page's visible elements, in order */
    private static IEnumerable<Element> Visible(Element element) =>
        element is VisualElement visual && !visual.IsVisible
            ? Enumerable.Empty<Element>()
            : new[] { element }.Concat(element.LogicalChildren.SelectMany(Visible));

    private static T Find<T>(Func<T, bool> match, string what) where T : Element =>
        Visible(Page).OfType<T>().FirstOrDefault(match) ?? throw new InvalidOperationException("nothing on screen for: " + what);

    #endregion

    /// <summary>
    /// The device's main thread: runs what is posted to it, one at a time, and tells when the app has settled
    /// </summary>
    private class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly HttpRequests requests = new HttpRequests();
        private int pending;

        public MainThread()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[host] " + e.GetBaseException().Message);
                    }
                    Interlocked.Decrement(ref pending);
                }
            }) { IsBackground = true }.Start();
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => callback(state));
        }

        /* settled: nothing to run and no request out for a tenth of a second (a minute at most); what the app awaits on a timer goes on */
        public void Settle()
        {
            var quiet = System.Diagnostics.Stopwatch.StartNew();
            var limit = System.Diagnostics.Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < 100 && limit.Elapsed < TimeSpan.FromMinutes(1))
            {
                if (Volatile.Read(ref pending) > 0 || requests.InFlight > 0)
                    quiet.Restart();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Counts the HTTP requests that the app has out, from System.Net.Http's events
    /// </summary>
    private class HttpRequests : EventListener
    {
        public int InFlight;

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
                EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
                Interlocked.Increment(ref InFlight);
            else if (e.EventName == "RequestStop")
                Interlocked.Decrement(ref InFlight);
        }
    }
}
