using Android.App;
using Android.Content;
using Android.OS;
using TorreRio.Core.Helpers;
using Xamarin.Forms.Platform.Android;

namespace TorreRio.Droid
{
    [Activity(Label = "TorreRio", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        /// <summary>
        /// Results of the screens started for a result (the web view's file chooser) go to the
        /// callback registered under their request code.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            CustomActivityResultCallbackRegistry.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
