/*
 * Loads a web page into a WebView and sets the toolbar's title and up arrow from the "help" extra.
 * The screen finishes when the up arrow is tapped, or on resume while the shared
 * return_to_main_menu flag is set.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace ElteVex
{
    /// <summary>
    /// Shows a web page: the "help" extra holds the URL, then the title.
    /// </summary>
    [Activity(Label = "Help", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class Help : Activity
    {
        private WebView webHelp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IList<string> prms = Intent.Extras.GetStringArrayList("help") ?? new string[] { };
            // With fewer than two entries the method returns before SetContentView, so the screen
            // stays empty.
            if (prms.Count < 2) return;

            SetContentView(Resource.Layout.Help);
            webHelp = FindViewById<WebView>(Resource.Id.webHelp);

            Title = prms[1];

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            webHelp.LoadUrl(prms[0]);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The other screens here do the same, so while the flag is set each screen in the
            // stack finishes as it comes to the front.
            if (ThisApp.return_to_main_menu)
            {
                Finish();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow arrives as the Home id; returning true marks the tap as handled.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
