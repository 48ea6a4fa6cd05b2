// Stand-in for Mono.Android and the Xamarin.Forms Android platform: how Android creates an activity, and how the
// activity brings up Xamarin.Forms (and Xamarin.Essentials' Android part) and shows the app's main page.
using System;
using System.Threading;
using Android.App;
using Android.OS;

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
    }

    public class Instrumentation
    {
        public virtual void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /* the resource ids here are the ones the designer files hold */
        public static void UpdateIdValues() { }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /* Forms runs on the thread that creates the activity: the device's main thread */
        public static void Init(Activity activity, Bundle bundle) => Device.MainThread = SynchronizationContext.Current;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application) => application.MainPage.SendAppearing();
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /* nothing to hook: the stand-in device grants every permission */
        public static void Init(Activity activity, Bundle bundle) { }
    }
}
