/*
 * Shows the app's name and version string, both read at run time from Xamarin.Essentials AppInfo,
 * under a white-titled toolbar with an up arrow. Nothing is loaded from the service, so the screen
 * has no progress bar or error path.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace ElteVex
{
    /// <summary>
    /// The app's name and version.
    /// </summary>
    [Activity(Label = "About", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AboutViewController : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.About);

            FindViewById<TextView>(Resource.Id.lblAppName).Text = AppInfo.Name;
            FindViewById<TextView>(Resource.Id.lblVersion).Text = "Version " + AppInfo.VersionString;

            Title = "About";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Common.HandleLoggedOffByServer sets this flag and finishes its own screen. Each
            // screen that resumes afterwards, this one included, then finishes too, so the back
            // stack unwinds.
            if (ThisApp.return_to_main_menu)
            {
                Finish();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
