/*
 * Android launcher activity that initializes Xamarin.Forms with the saved state and then hosts the
 * shared App; rotation and screen-size changes are handled without the activity being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace videophotodownloader.Droid
{
    [Activity(Label = "SimpleSave", MainLauncher = true, Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            
            LoadApplication(new App());
        }
    }
}
