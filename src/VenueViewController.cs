/*
 * Shows the venue of one show. OnCreate reads the show number from the "venue" extra, binds seven
 * labels and shows the progress bar. A pool thread then fetches the show's full details from the
 * service. The venue-related fields are written to the labels on the UI thread, and the progress
 * bar is hidden. A failed call shows the error and leaves the labels unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// The venue of the show given in the "venue" extra.
    /// </summary>
    [Activity(Label = "Venue", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class VenueViewController : Activity
    {
        private ProgressBar uiv;
        private TextView lblVenueCode;
        private TextView lblVenueName;
        private TextView lblRoom;
        private TextView lblAddress;
        private TextView lblPostcode;
        private TextView lblWheelchair;
        private TextView lblAirConditioned;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IList<string> prms = Intent.Extras.GetStringArrayList("venue") ?? new string[] { };
            // With no entry the method returns before the layout is set, so nothing is shown or
            // fetched.
            if (prms.Count < 1) return;
            string show = prms[0];

            SetContentView(Resource.Layout.Venue);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarVenue);
            uiv.Visibility = ViewStates.Visible;
            lblVenueCode = FindViewById<TextView>(Resource.Id.lblVenueCode);
            lblVenueName = FindViewById<TextView>(Resource.Id.lblVenueName);
            lblRoom = FindViewById<TextView>(Resource.Id.lblRoom);
            lblAddress = FindViewById<TextView>(Resource.Id.lblAddress);
            lblPostcode = FindViewById<TextView>(Resource.Id.lblPostcode);
            lblWheelchair = FindViewById<TextView>(Resource.Id.lblWheelchair);
            lblAirConditioned = FindViewById<TextView>(Resource.Id.lblAirConditioned);

            Title = "Venue";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            string token = ThisApp.token;
            // Without a signed-in token the request uses the default token.
            if (token == "") token = "YOUR_DEFAULT_TOKEN";

            Common utils = new Common();
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Each output starts empty, so any field the service does not assign shows as
                    // just its prefix, such as "Room: ".
                    string wishlist = "", rating = "", showname = "", actors = "", companyname = "", genre = "", description = "";
                    string venuecode = "", venuename = "", venueaddress = "", venuepostcode = "", website = "", showonsale = "";
                    string warnings = "", age_limit = "", on_sale_from = "", late_entry_allowed = "", wheelchair_accessible = "";
                    string re_entry_allowed = "", min_age = "", performance_room = "", photo_reference = "", air_conditioned = "";
                    string image_url = "", sgn = "", latitude = "", longitude = "", whichpart = "", starttime = "";
                    bool long_show = false;
                    int length = -1;

                    FringeService2020 svc = new FringeService2020();
                    // This is the same call MapViewController makes for coordinates. Here only the
                    // venue code, name, address, postcode, room, wheelchair access and air
                    // conditioning are shown.
                    svc.GetShowDetailsV2(token, show, ref wishlist, ref rating, ref showname, ref actors, ref companyname, ref genre, ref description, ref venuecode, ref venuename, ref venueaddress, ref venuepostcode, ref website, ref showonsale, ref warnings, ref age_limit, ref on_sale_from, ref late_entry_allowed, ref wheelchair_accessible, ref re_entry_allowed, ref min_age, ref performance_room, ref photo_reference, ref air_conditioned, ref image_url, ref sgn, ref latitude, ref longitude, ref long_show, ref whichpart, ref length, ref starttime);

                    // The posted lambda captures the locals that the ref call filled, so the
                    // labels get the service's values.
                    RunOnUiThread(() =>
                    {
                        lblVenueCode.Text = "Venue Number: " + venuecode;
                        lblVenueName.Text = venuename;
                        lblRoom.Text = "Room: " + performance_room;
                        lblAddress.Text = venueaddress;
                        lblPostcode.Text = venuepostcode;
                        lblWheelchair.Text = "Wheelchair Access: " + wheelchair_accessible;
                        lblAirConditioned.Text = "Air Conditioning: " + air_conditioned;
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
                catch
                {
                    // On an exception no label is updated; only the error shows and the progress
                    // bar is hidden.
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            // While the shared flag is set, this screen finishes whenever it returns to the front,
            // as the other screens do.
            if (ThisApp.return_to_main_menu)
            {
                Finish();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the up-arrow tap as handled.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
