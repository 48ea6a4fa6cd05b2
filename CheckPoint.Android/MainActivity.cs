/*
 * Android's launcher activity: it initializes Xamarin.Essentials and then Xamarin.Forms with
 * itself, and only after that loads the shared App, whose pages need Forms initialized first.
 */
using Android.App;
using Android.OS;

namespace CheckPoint.Droid
{
    [Activity(Label = "CheckPoint", Theme = "@style/MainTheme", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
