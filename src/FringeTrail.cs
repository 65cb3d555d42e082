/*
 * Collects a start date, time and place for a trail, turns the place into a latitude and
 * longitude, and opens CalendarViewController with them in a "cal" string-list extra. StartTrail
 * checks the date, then takes one of four routes. It uses a position cached in ThisApp, asks for
 * location permission and re-enters through OnRequestPermissionsResult, reads the last known
 * device location, or looks up a venue number or postcode on a pool thread. A coordinate of -999
 * marks an unknown position throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Gms.Location;

namespace ElteVex
{
    /// <summary>
    /// The start of a Fringe Trail: a date and time in August 2020 and a place (a venue number, a
    /// postcode, or the phone's location when left empty). Opens the nearby list from there.
    /// </summary>
    [Activity(Label = "Fringe Trail", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FringeTrail : Activity
    {
        private ProgressBar uiv;
        private EditText txtDate;
        private EditText txtTime;
        private EditText txtPlace;
        private Button cmdStart;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FringeTrail);

            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarTrail);
            // Hidden until a place lookup starts; the location routes show no progress.
            uiv.Visibility = ViewStates.Gone;
            txtDate = FindViewById<EditText>(Resource.Id.txtDate);
            txtTime = FindViewById<EditText>(Resource.Id.txtTime);
            txtPlace = FindViewById<EditText>(Resource.Id.txtPlace);
            cmdStart = FindViewById<Button>(Resource.Id.cmdStart);
            cmdStart.Click += CmdStart_Click;

            Title = "Fringe Trail";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));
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

        public override bool DispatchTouchEvent(MotionEvent zevent)
        {
            //to hide the keyboard when an edit box has focus but it is not visible

            if (zevent.Action == MotionEventActions.Down)
            {
                View cfocus = CurrentFocus;
                if (cfocus is EditText)
                {
                    Android.Graphics.Rect outRect = new Android.Graphics.Rect();
                    cfocus.GetGlobalVisibleRect(outRect);
                    // The focused box's visible on-screen rectangle is tested against the touch's
                    // raw position; a touch inside it keeps the keyboard up.
                    if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
                    {
                        cfocus.ClearFocus();
                        ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(cfocus.WindowToken, 0);
                    }
                }
            }

            // The event is always passed on, so the tap that hid the keyboard still reaches its
            // target.
            return base.DispatchTouchEvent(zevent);
        }

        private void CmdStart_Click(object sender, EventArgs e)
        {
            StartTrail();
        }

        /// <summary>
        /// Checks the date and time, then finds the place. Without a place or a known location,
        /// the location permission is asked for, and the answer comes back here.
        /// </summary>
        protected void StartTrail()
        {
            Common utils = new Common();
            DateTime dte;
            // Requires the exact dd/MM/yyyy HH:mm form and the one month and year the check names.
            // A valid date in any other month gets the same message.
            if (!DateTime.TryParseExact(txtDate.Text.Trim() + " " + txtTime.Text.Trim(), "dd/MM/yyyy HH:mm", utils.GetCulture(), DateTimeStyles.None, out dte)
                || dte.Year != 2020 || dte.Month != 8)
            {
                SetErrorMessage("Please enter a date (dd/mm/yyyy) in August 2020 and a time (hh:mm).");
                return;
            }

            string place = txtPlace.Text.Trim();
            if (place == "")
            {
                // Anything above -900 counts as a known position. GetLocationAndOpen stores one
                // after each successful fix, so later trails reuse it without asking the phone
                // again.
                if (ThisApp.loc_latitude > -900 && ThisApp.loc_longitude > -900)
                {
                    OpenTrail(dte, ThisApp.loc_latitude, ThisApp.loc_longitude);
                }
                else if (Android.Support.V4.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted
                    || Android.Support.V4.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
                {
                    String[] perms = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };
                    // Both permissions are requested together even if one is already granted, and
                    // the result handler does not check request code 0.
                    RequestPermissions(perms, 0);
                }
                else
                {
                    GetLocationAndOpen(dte);
                }
                // Each empty-place route returns here; opening happens later, in the permission
                // callback or the async continuation.
                return;
            }

            // With no logon, a fixed fallback token is sent for the lookup.
            string token = ThisApp.token;
            if (token == "") token = "YOUR_DEFAULT_TOKEN";
            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    double lat = -999;
                    double lon = -999;
                    int venue_num = -1;
                    // Whole numbers are venue numbers, anything else a postcode.
                    int.TryParse(place, out venue_num);
                    FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
                    if (venue_num > 0)
                        fs.GetLonLatForVenueNumber(token, venue_num.ToString(), ref lat, ref lon);
                    else
                        fs.GetLatLonFromPostcode(token, place.ToUpper(), ref lat, ref lon);

                    RunOnUiThread(() =>
                    {
                        uiv.Visibility = ViewStates.Gone;
                        // A coordinate still at -999 after the lookup is shown as an unknown place
                        // instead of opening the list.
                        if (lat < -900 || lon < -900)
                            SetErrorMessage("Unknown place: please enter a Fringe venue number or a postcode.");
                        else
                            OpenTrail(dte, lat, lon);
                    });
                }
                catch
                {
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
            });
        }

        protected async void GetLocationAndOpen(DateTime dte)
        {
            double lat = -999;
            double lon = -999;
            try
            {
                // Uses the fused provider's last known fix, which is null when none is cached; the
                // call does not wait for a new fix.
                Android.Locations.Location location = await LocationServices.GetFusedLocationProviderClient(this).GetLastLocationAsync();
                if (location != null)
                {
                    ThisApp.loc_latitude = lat = location.Latitude;
                    ThisApp.loc_longitude = lon = location.Longitude;
                }
            }
            catch
            {
            }
            // An unknown location (-999) makes the nearby list offer to enter a venue number or a
            // postcode instead.
            OpenTrail(dte, lat, lon);
        }

        protected void OpenTrail(DateTime dte, double lat, double lon)
        {
            Common utils = new Common();
            Intent intent = new Intent(this.ApplicationContext, typeof(CalendarViewController));
            List<string> extra_data = new List<string>();
            // The six strings are positional: three fixed values, the start time, then latitude
            // and longitude. The time uses en-GB, so 19:30 follows a dd/MMM/yyyy date with a
            // three-letter month as "19:30:00".
            extra_data.Add("Y");
            extra_data.Add("");
            extra_data.Add("N");
            extra_data.Add(dte.ToString("dd/MMM/yyyy HH:mm:ss", utils.GetCulture()));
            extra_data.Add(lat.ToString());
            extra_data.Add(lon.ToString());
            intent.PutStringArrayListExtra("cal", extra_data);
            StartActivity(intent);
        }

        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Forwarded first so Xamarin.Essentials can complete its own permission requests, as
            // that library expects of each activity.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // An empty result array, which Android returns when the request is interrupted, counts
            // as refused; otherwise every permission must be granted.
            bool granted = grantResults.Length > 0;
            foreach (var result in grantResults)
                if (result != Android.Content.PM.Permission.Granted) granted = false;
            if (granted)
                StartTrail();
            else
                SetErrorMessage("Please enter a Fringe venue number or a postcode.");
        }
    }
}
