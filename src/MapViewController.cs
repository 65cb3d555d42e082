/*
 * Places markers on a Google map, chosen by the two entries of the "map" extra. OnCreate stores
 * them in g_show and g_date and asks the map fragment for the map. OnMapReady then takes one of
 * two routes. It either adds a single marker at once, at the phone's fix or at a marker titled
 * "Edinburgh". Or it fetches a show's venue or a day's schedule from the service on a pool thread
 * and posts the markers to the UI thread. NewMarker records the first position it builds, and
 * AddMarkers centres the camera there and hides the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// Google Maps markers. The "map" extra holds a show number (its venue), or "-999" (the
    /// phone's location), then a date "dd/MMM/yyyy" (that day's schedule, in order).
    /// </summary>
    [Activity(Label = "Map", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MapViewController : Activity, IOnMapReadyCallback
    {
        private ProgressBar uiv;
        private GoogleMap g_map;
        private string g_show;
        private string g_date;
        private LatLng g_first_position;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IList<string> prms = Intent.Extras.GetStringArrayList("map") ?? new string[] { };
            // Fewer than two entries leaves the screen blank: no layout is set and the map is
            // never requested.
            if (prms.Count < 2) return;
            g_show = prms[0];
            g_date = prms[1];

            SetContentView(Resource.Layout.Map);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarMap);
            uiv.Visibility = ViewStates.Visible;

            // Any non-empty date picks the plan title, matching the plan branch taken in
            // OnMapReady.
            Title = (g_date != "") ? "Google Maps Plan" : "Map";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            // OnMapReady runs once the map is ready; until then g_map is null.
            FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map).GetMapAsync(this);
        }

        protected override void OnResume()
        {
            base.OnResume();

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

        public void OnMapReady(GoogleMap googleMap)
        {
            g_map = googleMap;

            // Only an empty date with show "-999" or empty takes this local route. A real show
            // with an empty date fetches its venue. Any date fetches the plan, whatever the show.
            if (g_date == "" && (g_show == "-999" || g_show == ""))
            {
                // Both coordinates start at -999 in ThisApp and FusedLocationProviderCallback
                // replaces them on a fix, so values above -900 mean a fix has arrived.
                if (ThisApp.loc_latitude > -900 && ThisApp.loc_longitude > -900)
                    AddMarkers(new List<MarkerOptions> { NewMarker(ThisApp.loc_latitude, ThisApp.loc_longitude, "You are here", "") });
                else
                    AddMarkers(new List<MarkerOptions> { NewMarker(55.9533, -3.1883, "Edinburgh", "") });
                // No service call is needed here, and AddMarkers has already hidden the progress
                // bar.
                return;
            }

            Common utils = new Common();
            // Both outcomes end with a posted UI action that hides the progress bar, AddMarkers on
            // success and the catch block on failure.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Both methods call NewMarker on this worker thread, so g_first_position is
                    // set here before AddMarkers reads it.
                    List<MarkerOptions> markers = (g_date != "") ? GetPlanMarkers() : GetShowMarkers();
                    RunOnUiThread(() => AddMarkers(markers));
                }
                catch
                {
                    // Exceptions from the service call, date parsing or coordinate parsing all
                    // land here, and no markers are added.
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
            });
        }

        protected List<MarkerOptions> GetShowMarkers()
        {
            string token = ThisApp.token;
            // Without a signed-in token the request uses the default token.
            if (token == "") token = "YOUR_DEFAULT_TOKEN";
            string wishlist = "", rating = "", showname = "", actors = "", companyname = "", genre = "", description = "";
            string venuecode = "", venuename = "", venueaddress = "", venuepostcode = "", website = "", showonsale = "";
            string warnings = "", age_limit = "", on_sale_from = "", late_entry_allowed = "", wheelchair_accessible = "";
            string re_entry_allowed = "", min_age = "", performance_room = "", photo_reference = "", air_conditioned = "";
            string image_url = "", sgn = "", latitude = "", longitude = "", whichpart = "", starttime = "";
            bool long_show = false;
            int length = -1;

            FringeService2020 svc = new FringeService2020();
            // Of the many ref outputs, only venuename, showname, latitude and longitude are used
            // below.
            svc.GetShowDetailsV2(token, g_show, ref wishlist, ref rating, ref showname, ref actors, ref companyname, ref genre, ref description, ref venuecode, ref venuename, ref venueaddress, ref venuepostcode, ref website, ref showonsale, ref warnings, ref age_limit, ref on_sale_from, ref late_entry_allowed, ref wheelchair_accessible, ref re_entry_allowed, ref min_age, ref performance_room, ref photo_reference, ref air_conditioned, ref image_url, ref sgn, ref latitude, ref longitude, ref long_show, ref whichpart, ref length, ref starttime);

            List<MarkerOptions> markers = new List<MarkerOptions>();
            // Coordinates arrive as text and are parsed with the invariant culture, so "55.95"
            // reads the same in any locale. If either is empty the list stays empty, and
            // AddMarkers then leaves the camera where it is.
            if (latitude != "" && longitude != "")
                markers.Add(NewMarker(Convert.ToDouble(latitude, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(longitude, System.Globalization.CultureInfo.InvariantCulture), venuename, showname));
            return markers;
        }

        /// <summary>
        /// Days end at 06:00, as on the schedule, so an item is on the date when its start less
        /// six hours is.
        /// </summary>
        protected List<MarkerOptions> GetPlanMarkers()
        {
            Common utils = new Common();
            // Any time of day in g_date is dropped, leaving midnight of that day to compare
            // against.
            DateTime day = Convert.ToDateTime(g_date, utils.GetCulture()).Date;
            FringeService2020 svc = new FringeService2020();
            // Unlike GetShowMarkers, the raw token is passed here, even when it is empty.
            CalcScheduleItem[] items = svc.ReadCalendarFromDB(ThisApp.token, false);

            List<MarkerOptions> markers = new List<MarkerOptions>();
            foreach (CalcScheduleItem item in items)
            {
                // An item starting at 01:30 the next day shifts to 19:30 on the date, so it is
                // kept. One at 05:59 on the date shifts to the day before and is dropped. Items
                // with a coordinate at or below -900 are skipped and get no number.
                if (item.date_from.AddHours(-6).Date != day || item.lat <= -900 || item.lon <= -900) continue;
                // Numbers count only the kept items, in the array's order, giving titles such as
                // "1. 19:30 " plus the item's free text. The venue name becomes the snippet.
                markers.Add(NewMarker(item.lat, item.lon, (markers.Count + 1).ToString() + ". " + item.date_from.ToString("HH:mm") + " " + item.free_text, item.venue_name));
            }
            return markers;
        }

        /// <summary>
        /// The first marker made is the one the camera goes to.
        /// </summary>
        protected MarkerOptions NewMarker(double lat, double lon, string title, string snippet)
        {
            LatLng position = new LatLng(lat, lon);
            // Only the first call sets the position; later markers leave it alone.
            if (g_first_position == null) g_first_position = position;
            return new MarkerOptions().SetPosition(position).SetTitle(title).SetSnippet(snippet);
        }

        protected void AddMarkers(List<MarkerOptions> markers)
        {
            foreach (MarkerOptions marker in markers)
                g_map.AddMarker(marker);
            // With no markers the camera is not moved; otherwise it centres on the first marker at
            // zoom 15.
            if (markers.Count > 0)
                g_map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(g_first_position, 15));
            uiv.Visibility = ViewStates.Gone;
        }
    }
}
