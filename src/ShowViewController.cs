/*
 * Shows one show's details in an activity and lets a signed-in user act on it. OnCreate reads five
 * string extras and stores them through InitShowViewController. It then binds the layout's views
 * and, on a pool thread, calls RetrieveInfo, which fetches the show from FringeService2020 and
 * fills the views on the UI thread. Wish-list, rating, confirm and ignore actions each call the
 * service on a pool thread and hide the progress bar uiv when done. The part-show fields are saved
 * by UpdateLongShow when Up is pressed. The retrieving flag keeps handlers that fire while the
 * views are filled from server data from writing that data straight back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using static Android.App.ActionBar;
using static Android.Views.ViewGroup;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Support.V4.App;
using Android.Locations;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Support.V4.Content;
using System.Net;
using System.Xml.Serialization;
using System.Xml.XPath;
using ElteVex.FringeSVC;
using Xamarin.Essentials;


namespace ElteVex
{
    /// <summary>
    /// KeyboardHidden in ConfigurationChanges means the activity is not recreated when the keyboard
    /// is hidden, so the loaded state survives that change.
    /// </summary>
    [Activity(Label = "ShowViewController", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class ShowViewController : Activity
    {
        /// <summary>
        /// Progress indicator shown while any service call runs; each background path in this class
        /// sets it back to Gone, on success or failure.
        /// </summary>
        private ProgressBar uiv;

        /// <summary>
        /// Show number sent to every service call; RANDOM_SHOW until RetrieveInfo swaps it for the
        /// server's random pick, and -1 when the show extra was empty.
        /// </summary>
        int g_show_autoinc;
        /// <summary>
        /// Sentinel stored in g_show_autoinc when the show extra is the text RANDOM.
        /// </summary>
        private const int RANDOM_SHOW = -999;

        /// <summary>
        /// Performance number as text; empty when the screen was opened for a show rather than a
        /// particular performance, which hides the status buttons and disables the nearby search.
        /// </summary>
        string g_perf_autoinc;
        /// <summary>
        /// Tested with Contains in a fixed order (CONFIRMED, IGNORED, DISABLED, PROVISIONAL), so a
        /// status holding several of those words takes the first matching branch.
        /// </summary>
        string g_status;
        /// <summary>
        /// Performance date and time; the default value (year 1) when the date extra was empty,
        /// which the year-below-2000 test in RetrieveInfo treats as no date.
        /// </summary>
        DateTime g_dte;
        bool already_shown;
        bool already_displayed;
        bool g_from_performance_screen;

        /// <summary>
        /// True from InitShowViewController until RetrieveInfo finishes filling the views; the
        /// rating, wish-list and long-show save paths return early while it is set.
        /// </summary>
        bool retrieving;

        TextView ShowName;
        TextView lblGenre;
        TextView lblAgeLimit;
        TextView lblDescription;
        TextView lblWarnings;
        ImageView ShowImage;
        TextView lblWebsite;
        string g_website;
        TextView lblVenue;

        Button ShowVenue;
        Button ShowDetails;
        Button ViewMap;
        Button Confirm;
        TextView lblCurrentSituation;
        Button cmdIgnore;
        TextView lblPerformanceSummary;
        Button cmdWhatsOnNearby;
        CheckBox chkWishList;

        CheckBox chkPartShow;
        TextView lblPartShow;
        TextView lblLengthMins;
        EditText txtLengthMins;
        Spinner radWhichPart;
        TextView lblStartingAt;
        EditText txtStartingAt;

        EditText txtRating;
        TextView lblRatingHeader;

        /// <summary>
        /// -999 in g_lat and g_lon marks no coordinates; RetrieveInfo sets both from the server and
        /// CmdWhatsOnNearby_Click passes them on.
        /// </summary>
        double g_lat = -999;
        double g_lon = -999;
        /// <summary>
        /// Set from the server in RetrieveInfo; only when true are the part-show fields offered and
        /// saved.
        /// </summary>
        bool g_long_show;

        /// <summary>
        /// Sets up the screen and starts the background load; the views are bound before the load
        /// starts because RetrieveInfo writes to them.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // get the parameters for this screen
            IList<string> show_details = Intent.Extras.GetStringArrayList("show");
            // A missing extra becomes an empty list so the count check below handles it instead of
            // a null dereference.
            if (show_details == null)
            {
                show_details = new List<string>();
            }
            // With fewer than five entries the method returns before SetContentView, so the
            // activity has no layout and nothing is loaded.
            if (show_details.Count() < 5)
            {
                return;
            }
            // The extras arrive in a fixed order: show number, performance number, status, date,
            // and a Y/N flag for coming from the performance screen.
            var show_autoinc = show_details[0];
            var perf_autoinc = show_details[1];
            var status = show_details[2];
            var dte = show_details[3];
            var from_perf = show_details[4];
            Common utils = new Common();
            // For example "RANDOM" gives -999, "" gives -1 and "123" gives 123; any other
            // non-numeric text throws here.
            int show_autoinc2 = ((show_autoinc == "RANDOM") ? RANDOM_SHOW : ((show_autoinc == "") ? -1 : Convert.ToInt32(show_autoinc)));
            // The date is parsed with the culture Common.GetCulture returns; an empty date becomes
            // default(DateTime), whose year 1 later hides the status block.
            InitShowViewController(show_autoinc2, perf_autoinc, status, ((dte == "") ? default(DateTime) : Convert.ToDateTime(dte, utils.GetCulture())), from_perf == "Y");

            // Create your application here
            SetContentView(Resource.Layout.ShowDetails2);
            // The progress bar stays visible until the background load below hides it.
            uiv = FindViewById<ProgressBar>(Resource.Id.outsideOfApp2);
            uiv.Visibility = ViewStates.Visible;
            ShowName = FindViewById<TextView>(Resource.Id.txtName);
            ShowVenue = FindViewById<Button>(Resource.Id.cmdVenue);
            ShowVenue.Click += ShowVenue_Click;
            ShowDetails = FindViewById<Button>(Resource.Id.cmdCalendar);
            lblGenre = FindViewById<TextView>(Resource.Id.lblGenre);
            lblDescription = FindViewById<TextView>(Resource.Id.lblDescription);
            lblAgeLimit = FindViewById<TextView>(Resource.Id.lblAgeLimit);
            lblWarnings = FindViewById<TextView>(Resource.Id.lblWarnings);
            ShowImage = FindViewById<ImageView>(Resource.Id.imgImage);
            lblWebsite = FindViewById<TextView>(Resource.Id.lblWebsite);
            lblVenue = FindViewById<TextView>(Resource.Id.lblVenue);
            ViewMap = FindViewById<Button>(Resource.Id.cmdViewMap);
            Confirm = FindViewById<Button>(Resource.Id.cmdConfirm);
            lblCurrentSituation = FindViewById<TextView>(Resource.Id.lblCurrentSituation);
            cmdIgnore = FindViewById<Button>(Resource.Id.cmdIgnore);
            lblPerformanceSummary = FindViewById<TextView>(Resource.Id.lblPerformanceSummary);
            Confirm.Click += Confirm_Click;
            cmdIgnore.Click += CmdIgnore_Click;
            ViewMap.Click += ViewMap_Click;
            ShowDetails.Click += ShowDetails_Click;
            cmdWhatsOnNearby = FindViewById<Button>(Resource.Id.cmdFringeTrail);
            cmdWhatsOnNearby.Click += CmdWhatsOnNearby_Click;
            chkWishList = FindViewById<CheckBox>(Resource.Id.chkWishList);

            chkPartShow = FindViewById<CheckBox>(Resource.Id.chkPartShow);
            lblLengthMins = FindViewById<TextView>(Resource.Id.lblLengthMins);
            txtLengthMins = FindViewById<EditText>(Resource.Id.txtLengthMins);
            radWhichPart = FindViewById<Spinner>(Resource.Id.lstWhichPart);
            lblStartingAt = FindViewById<TextView>(Resource.Id.lblStartingAt);
            txtStartingAt = FindViewById<EditText>(Resource.Id.txtStartingAt);

            txtRating = FindViewById<EditText>(Resource.Id.txtRating);
            lblRatingHeader = FindViewById<TextView>(Resource.Id.lblRatingHeader);

            lblWebsite.Click += LblWebsite_Click;

            // Spinner positions 0 to 4 map to the server codes none, F, L, A and S; RetrieveInfo,
            // SetWishListFields and UpdateLongShow all rely on this order.
            List<String> which_options = new List<String>();
            which_options.Add("(nothing selected)");
            which_options.Add("First Part");
            which_options.Add("Last Part");
            which_options.Add("Any Part");
            which_options.Add("Specified Part");
            var dataAdapter = new ArrayAdapter<String>(this,
                           Android.Resource.Layout.SimpleSpinnerItem, which_options);
            dataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            radWhichPart.Adapter = dataAdapter;
            // These three handlers and the rating handler are attached before the load, so the
            // retrieving flag is what keeps filling the views from saving anything.
            radWhichPart.ItemSelected += RadWhichPart_ItemSelected;
            chkWishList.Click += ChkWishList_Click;
            chkPartShow.Click += ChkPartShow_Click;
            txtRating.AfterTextChanged += TxtRating_AfterTextChanged;

            Title = "Show Details";
            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Color.Rgb(255, 255, 255));

            // Screen size is read on the UI thread and captured for the advert call on the pool
            // thread.
            Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
            double screen_width = metrics.WidthPixels;
            double screen_height = metrics.HeightPixels;

            // Advert, then load, run off the UI thread because both make blocking network calls.
            ThreadPool.QueueUserWorkItem(o =>
            {
                // Advert failures are swallowed so they never stop the show details loading.
                try
                {
                    utils.PossibleShowAdvert(this, "SHOW", screen_width, screen_height);
                }
                catch
                {

                }

                try
                {
                    // Any exception from the load shows the shared error, and the progress bar is
                    // hidden either way.
                    RetrieveInfo();
                }
                catch
                {
                    utils.ShowError(this);
                }
                // Posted after any UI update RetrieveInfo itself posted, so the bar is hidden once
                // the fill has been queued.
                RunOnUiThread(() =>
                {
                    uiv.Visibility = ViewStates.Gone;
                    return;
                });
            });
        }

        /// <summary>
        /// Opens the Help activity with a two-entry extra: the trimmed website text and the title
        /// Web-Site.
        /// </summary>
        private void LblWebsite_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this.ApplicationContext, typeof(Help));
            List<string> weburl = new List<string>();
            weburl.Add(lblWebsite.Text.Trim());
            weburl.Add("Web-Site");
            intent.PutStringArrayListExtra("help", weburl);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Whenever the screen comes back to the foreground with ThisApp.return_to_main_menu set,
        /// it closes itself.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (ThisApp.return_to_main_menu)
            {
                Finish();
            }
        }

        /// <summary>
        /// A touch that starts outside the focused EditText clears its focus and hides the soft
        /// keyboard; the event is always passed on to the base class.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent zevent)
        {
            if (zevent.Action == MotionEventActions.Down)
            {
                View v = CurrentFocus;
                if (v is EditText)
                {
                    Android.Graphics.Rect outRect = new Android.Graphics.Rect();
                    v.GetGlobalVisibleRect(outRect);
                    if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
                    {
                        v.ClearFocus();
                        InputMethodManager imm = (InputMethodManager)
                               GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(v.WindowToken, 0);
                    }
                }
            }
            return base.DispatchTouchEvent(zevent);
        }

        private void TxtRating_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // Skips the text changes made when RetrieveInfo writes the server's rating into the
            // box.
            if (retrieving)
            {
                return;
            }
            try
            {
                if (txtRating.Text != "")
                {
                    var check_rating = Convert.ToDouble(txtRating.Text.Trim());
                    if (check_rating < 0.0 || check_rating > 10000.0)
                    {
                        return;
                    }
                }
            }
            catch
            {
                ShowMessageBox("Please enter a valid number.", false);
                return;
            }
            var rating = txtRating.Text.Trim();
            // Anonymous users get no server call; the rating is kept only on screen.
            if (ThisApp.username != "")
            {
                Common utils = new Common();
                uiv.Visibility = ViewStates.Visible;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        // ThisApp.changed_from_show is set before the call; InitShowViewController
                        // clears it when a screen opens.
                        ThisApp.changed_from_show = true;
                        FringeService2020 ws = new FringeService2020();
                        ws.SetRatingBefore(ThisApp.token, g_show_autoinc.ToString(), rating);
                        RunOnUiThread(() =>
                        {
                            uiv.Visibility = ViewStates.Gone;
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
        }

        /// <summary>
        /// Every branch is posted with RunOnUiThread, so pool threads may call this. Without
        /// continue_fringe_trail it shows a long toast and, if asked, closes the screen. With it, a
        /// dialog offers Nearby After, which runs the nearby search, or OK, which closes the
        /// screen.
        /// </summary>
        public void ShowMessageBox(string mess, bool return_to_prev_screen, bool continue_fringe_trail = false)
        {
            if (!continue_fringe_trail)
            {
                RunOnUiThread(() => {
                    SetErrorMessage(mess);
                    if (return_to_prev_screen)
                    {
                        Finish();
                    }
                });
            }
            else
            {
                RunOnUiThread(() => {
                    var builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetTitle("Confirmed");
                    builder.SetMessage(mess);
                    builder.SetPositiveButton("Nearby After", ReturnToFringeTrail);
                    builder.SetNegativeButton("OK", ReturnToPreviousScreen);
                    builder.Show();
                });
            }
        }

        /// <summary>
        /// Reuses the nearby button's handler, which stores the search-after values and closes the
        /// screen.
        /// </summary>
        private void ReturnToFringeTrail(object sender, EventArgs e)
        {
            CmdWhatsOnNearby_Click(sender, e);
        }

        private void ReturnToPreviousScreen(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Only changes which part-show fields are visible; nothing is sent until UpdateLongShow
        /// runs.
        /// </summary>
        private void ChkPartShow_Click(object sender, EventArgs e)
        {
            SetWishListFields();
        }

        /// <summary>
        /// SetWishListFields runs first so the rating and part fields show or hide at once, then
        /// the checked state is sent for signed-in users.
        /// </summary>
        private void ChkWishList_Click(object sender, EventArgs e)
        {
            if (retrieving)
            {
                return;
            }
            SetWishListFields();
            // Captured on the UI thread so the pool thread sends the value as it was when clicked.
            var wishlist_on = chkWishList.Checked;

            if (ThisApp.username != "")
            {
                Common utils = new Common();
                uiv.Visibility = ViewStates.Visible;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        ThisApp.changed_from_show = true;
                        FringeService2020 ws = new FringeService2020();
                        ws.SetWishlist(ThisApp.token, g_show_autoinc.ToString(), wishlist_on);
                        RunOnUiThread(() =>
                        {
                            uiv.Visibility = ViewStates.Gone;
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
        }

        /// <summary>
        /// Position 4 (Specified Part) is the only one that shows the starting-at fields.
        /// </summary>
        private void RadWhichPart_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            SetWishListFields();
        }

        /// <summary>
        /// Up saves the part-show details on a pool thread and calls Finish at once, without
        /// waiting for the save to end.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                uiv.Visibility = ViewStates.Visible;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        UpdateLongShow();
                        RunOnUiThread(() =>
                        {
                            uiv.Visibility = ViewStates.Gone;
                            return;
                        });
                    }
                    catch
                    {
                        RunOnUiThread(() =>
                        {
                            Common utils2 = new Common();
                            utils2.ShowError(this);
                            uiv.Visibility = ViewStates.Gone;
                            return;
                        });
                    }
                });
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Only with a performance number are the performance, show and coordinates stored in
        /// ThisApp for the search after the show; a non-numeric performance number throws in
        /// Convert.ToInt32. The screen closes in either case.
        /// </summary>
        private void CmdWhatsOnNearby_Click(object sender, EventArgs e)
        {
            if (g_perf_autoinc !="") // We've come from a booked show so we can actually look at what is on after the show
            {
                ThisApp.perf_autoinc_to_search_after = Convert.ToInt32(g_perf_autoinc);
                ThisApp.show_autoinc_to_search_after = g_show_autoinc;
                ThisApp.lat_to_search_after = g_lat;
                ThisApp.lon_to_search_after = g_lon;
            }
            Finish();
        }

        /// <summary>
        /// Signed-out users are sent to the logon screen instead; otherwise the ignore toggle runs
        /// on a pool thread.
        /// </summary>
        private void CmdIgnore_Click(object sender, EventArgs e)
        {
            var utils = new Common();
            if (ThisApp.username == "")
            {
                var intent = new Intent(this.ApplicationContext, typeof(LogonViewController));
                StartActivity(intent);
                return;
            }
            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    IgnorePerformance();
                }
                catch
                {
                    RunOnUiThread(() => { uiv.Visibility = ViewStates.Gone; });
                    utils.ShowError(this);
                }
            });
        }

        /// <summary>
        /// Runs on a pool thread and toggles the ignored state from g_status: an ignored
        /// performance is un-ignored, any other is stored as ignored with an empty fourth argument.
        /// g_status is not changed because the screen closes after the message. Service exceptions
        /// reach the catch in CmdIgnore_Click.
        /// </summary>
        protected void IgnorePerformance()
        {
            // update the Database
            FringeService2020 svc = new FringeService2020();
            ThisApp.changed_from_show = true;
            if (g_status.Contains("IGNORED"))
            {
                svc.RemoveShowFromRemoved(ThisApp.token, g_perf_autoinc, g_show_autoinc.ToString());
                RunOnUiThread(() =>
                {
                    uiv.Visibility = ViewStates.Gone;
                    return;
                });
                ShowMessageBox("Performance no longer marked as Ignored.", true);
            }
            else
            {
                svc.StoreCancellation(ThisApp.token, g_perf_autoinc, g_show_autoinc.ToString(), "");
                RunOnUiThread(() =>
                {
                    uiv.Visibility = ViewStates.Gone;
                    return;
                });
                ShowMessageBox("Performance marked as Ignored.", true);
            }
        }

        /// <summary>
        /// Same guard as the ignore button: signed-out users go to the logon screen, otherwise the
        /// confirm toggle runs on a pool thread.
        /// </summary>
        private void Confirm_Click(object sender, EventArgs e)
        {
            var utils = new Common();
            if (ThisApp.username == "")
            {
                var intent = new Intent(this.ApplicationContext, typeof(LogonViewController));
                StartActivity(intent);
                return;
            }
            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    ConfirmPerformance();
                }
                catch
                {
                    RunOnUiThread(() => { uiv.Visibility = ViewStates.Gone; });
                    utils.ShowError(this);
                }
            });
        }

        /// <summary>
        /// Runs on a pool thread and toggles the booking from g_status: a confirmed performance is
        /// removed from the calendar, any other is stored as booked. Only the booking path passes
        /// continue_fringe_trail, so only it offers the nearby choice before closing.
        /// </summary>
        protected void ConfirmPerformance()
        {
            // update the Database
            FringeService2020 svc = new FringeService2020();
            ThisApp.changed_from_show = true;
            if (g_status.Contains("CONFIRMED"))
            {
                svc.RemoveShowFromCalendar(ThisApp.token, g_perf_autoinc, g_show_autoinc.ToString());
                RunOnUiThread(() =>
                {
                    uiv.Visibility = ViewStates.Gone;
                    return;
                });
                ShowMessageBox("This show is no longer booked.", true);
            }
            else
            {
                svc.StoreSingleShowOnDB(ThisApp.token, g_perf_autoinc, g_show_autoinc.ToString());
                RunOnUiThread(() =>
                {
                    uiv.Visibility = ViewStates.Gone;
                    return;
                });
                ShowMessageBox("Performance Confirmed as Booked on Schedule. Note - this does not actually confirm the booking with the Edinburgh Fringe, it is only confirmed for the purposes of the SyvaTec web-site and app.", true, true);
            }
        }

        /// <summary>
        /// The map extra holds the show number and an empty second entry.
        /// </summary>
        private void ViewMap_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this.ApplicationContext, typeof(MapViewController));
            List<string> map = new List<string>();
            map.Add(g_show_autoinc.ToString());
            map.Add("");
            intent.PutStringArrayListExtra("map", map);
            StartActivity(intent);
        }

        /// <summary>
        /// The venue screen gets just the show number.
        /// </summary>
        private void ShowVenue_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this.ApplicationContext, typeof(VenueViewController));
            List<string> map = new List<string>();
            map.Add(g_show_autoinc.ToString());
            intent.PutStringArrayListExtra("venue", map);
            StartActivity(intent);
        }

        /// <summary>
        /// Resets per-screen state before the layout is bound, and sets retrieving so handlers that
        /// fire during the first fill do not write back.
        /// </summary>
        protected void InitShowViewController(int show_autoinc, string perf_autoinc = "", string status = "", DateTime dte = new DateTime(), bool from_performance_screen = false)
        {
            g_show_autoinc = show_autoinc;
            g_perf_autoinc = perf_autoinc;
            g_status = status;
            g_dte = dte;
            already_shown = false;
            already_displayed = false;
            g_from_performance_screen = from_performance_screen;
            // Cleared here so the flag reflects only changes made since this screen opened.
            ThisApp.changed_from_show = false;
            g_long_show = false;
            retrieving = true;
        }

        /// <summary>
        /// Runs on a pool thread. One blocking service call fills the local strings through ref
        /// parameters, and then all view updates are posted to the UI thread.
        /// </summary>
        protected void RetrieveInfo()
        {
            retrieving = true;
            FringeService2020 svc = new FringeService2020();
            string showname = "";
            string actors = "";
            string companyname = "";
            string genre = "";
            string description = "";
            string venuecode = "";
            string venuename = "";
            string venueaddress = "";
            string venuepostcode = "";
            string wishlist = "";
            string rating = "";
            string website = "";
            string showonsale = "";
            string warnings = "";
            string age_limit = "";
            string wheelchair_accessible = "";
            string late_entry_allowed = "";
            string re_entry_allowed = "";
            string min_age = "";

            string on_sale_from = "";

            string performance_room = "";
            string photo_reference = "";
            string air_conditioned = "";
            string image_url = "";
            string sgn = "";

            string latitude = "";
            string longitude = "";

            string whichpart = "";
            string starttime = "";
            bool long_show = false;
            int length = -1;
            string token = ThisApp.token;
            // Without a sign-in token the service is called with a fixed anonymous token instead.
            if (token == "")
            {
                token = "ANONYMOUS_TOKEN_PLACEHOLDER";
            }

            // The random pick is resolved once; from here g_show_autoinc holds a real show number
            // that every later action uses.
            if (g_show_autoinc == RANDOM_SHOW)
            {
                g_show_autoinc = svc.GetRandomShowNo(token);
            }

            svc.GetShowDetailsV2(token, g_show_autoinc.ToString(), ref wishlist, ref rating, ref showname, ref actors, ref companyname, ref genre, ref description, ref venuecode, ref venuename, ref venueaddress, ref venuepostcode, ref website, ref showonsale, ref warnings, ref age_limit, ref on_sale_from, ref late_entry_allowed, ref wheelchair_accessible, ref re_entry_allowed, ref min_age, ref performance_room, ref photo_reference, ref air_conditioned, ref image_url, ref sgn, ref latitude, ref longitude, ref long_show, ref whichpart, ref length, ref starttime);
            // Coordinates are parsed with the invariant culture, so "1.5" reads the same on a
            // device whose culture uses a comma; an empty value keeps the -999 marker.
            if (latitude == "")
            {
                g_lat = -999;
            }
            else
            {
                g_lat = Convert.ToDouble(latitude, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (longitude == "")
            {
                g_lon = -999;
            }
            else
            {
                g_lon = Convert.ToDouble(longitude, System.Globalization.CultureInfo.InvariantCulture);
            }

            // An empty show name for a signed-in user triggers a user check: a user number of zero
            // or less is treated as logged off by the server, retrieving is cleared and no views
            // are filled. Anonymous users with an empty name fall through and see empty fields.
            if (showname == "" && ThisApp.token != "")
            {
                DBUser user = new DBUser();
                svc.GetUserDetailsFromDB(ThisApp.token, ref user);
                if (user.usernumber <= 0)
                {
                    Common utils2 = new Common();
                    RunOnUiThread(() =>
                    {
                        utils2.HandleLoggedOffByServer(this, uiv);
                        return;
                    });
                    retrieving = false;
                    return;
                }
            }

            Common utils = new Common();
            // Built by Common from the show number alone, before the views are filled.
            string perf_summary = utils.GetPerformanceInfoString(g_show_autoinc.ToString());

            g_long_show = long_show;

            // Created here and captured by the image thread below.
            WebClient web = new WebClient();
            // The image is fetched on its own pool thread so the text fields can fill without
            // waiting for the download. A show without an image, or a failed download, leaves
            // the image empty.
            ThreadPool.QueueUserWorkItem(o => {
                try
                {
                    byte[] data = web.DownloadData(new Uri(image_url));
                    Bitmap bm = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    RunOnUiThread(() =>
                    {
                        ShowImage.SetImageBitmap(bm);
                        return;
                    });
                }
                catch
                {
                }
            });
            // All view writes happen in this one posted block, so retrieving stays set until every
            // value is in place.
            RunOnUiThread(() => {
                ShowName.Text = showname;

                lblWebsite.Text = website;
                lblGenre.Text = genre;
                lblAgeLimit.Text = age_limit;
                // The description may hold HTML tags; Common.RemoveHTMLTags strips them before
                // display.
                lblDescription.Text = utils.RemoveHTMLTags(description);
                lblWarnings.Text = warnings;

                // For example code V1, room Hall 2, name Arts Centre, address 1 Main St and
                // postcode AB1 2CD give "V1 - Hall 2, Arts Centre, 1 Main St, AB1 2CD"; empty
                // parts still leave their separators.
                lblVenue.Text = venuecode + " - " + performance_room + ", " + venuename + ", " + venueaddress + ", " + venuepostcode;

                lblPerformanceSummary.Text = perf_summary;

                // For a long show the saved part code picks the spinner position (F 1, L 2, A 3, S
                // 4) and ticks the part checkbox; an unknown or empty code leaves it unticked at
                // position 0. A length is shown only when it is positive.
                if (long_show)
                {
                    if (length > 0)
                    {
                        txtLengthMins.Text = length.ToString();
                    }

                    if (whichpart == "F")
                    {
                        radWhichPart.SetSelection(1);
                        chkPartShow.Checked = true;
                    }
                    else if (whichpart == "L")
                    {
                        radWhichPart.SetSelection(2);
                        chkPartShow.Checked = true;
                    }
                    else if (whichpart == "A")
                    {
                        radWhichPart.SetSelection(3);
                        chkPartShow.Checked = true;
                    }
                    else if (whichpart == "S")
                    {
                        radWhichPart.SetSelection(4);
                        // Only Specified Part carries a starting time.
                        txtStartingAt.Text = starttime;
                        chkPartShow.Checked = true;
                    }
                    else
                    {
                        radWhichPart.SetSelection(0);
                        chkPartShow.Checked = false;
                    }
                }
                else
                {
                    chkPartShow.Checked = false;
                    radWhichPart.SetSelection(0);
                }

                // Rating and wish-list state are set before SetWishListFields so the visibility it
                // computes matches the loaded values.
                chkWishList.Checked = (wishlist == "Y");
                txtRating.Text = rating;
                SetWishListFields();

                // The status block is hidden with no performance, no sign-in, or a date before
                // year 2000, which covers the default date from an empty extra.
                if (g_perf_autoinc == "" || ThisApp.token == "" || g_dte.Year < 2000)
                {
                    lblCurrentSituation.Text = "";
                    lblCurrentSituation.Visibility = ViewStates.Gone;
                    Confirm.Visibility = ViewStates.Gone;
                    cmdIgnore.Visibility = ViewStates.Gone;
                    cmdWhatsOnNearby.Visibility = ViewStates.Gone;
                }
                else
                {
                    cmdWhatsOnNearby.Visibility = ViewStates.Visible;

                    // Order matters: CONFIRMED is tested before IGNORED, DISABLED and PROVISIONAL,
                    // and anything else counts as a plain performance.
                    if (g_status.Contains("CONFIRMED"))
                    {
                        lblCurrentSituation.Text = "Confirmed Booked for ";
                        Confirm.Text = "Remove Confirmation";
                        Confirm.Visibility = ViewStates.Visible;
                        cmdIgnore.Visibility = ViewStates.Gone;
                    }
                    else if (g_status.Contains("IGNORED"))
                    {
                        lblCurrentSituation.Text = "Marked as Ignored for ";
                        cmdIgnore.Text = "Remove Ignored";

                        Confirm.Visibility = ViewStates.Gone;
                        cmdIgnore.Visibility = ViewStates.Visible;
                    }
                    else if (g_status.Contains("DISABLED"))
                    {
                        lblCurrentSituation.Text = "No Longer available on ";
                        // Invisible, unlike Gone, keeps the buttons' space in the layout.
                        Confirm.Visibility = ViewStates.Invisible;
                        cmdIgnore.Visibility = ViewStates.Invisible;
                    }
                    else if (g_status.Contains("PROVISIONAL"))
                    {
                        lblCurrentSituation.Text = "Provisionally scheduled for ";
                        Confirm.Visibility = ViewStates.Visible;
                        cmdIgnore.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        lblCurrentSituation.Text = "Performance on ";
                        Confirm.Visibility = ViewStates.Visible;
                        cmdIgnore.Visibility = ViewStates.Invisible;
                    }
                    // The weekday and date come from the time six hours earlier, while the clock
                    // time is unshifted. For a performance at 01:30 on 02/08 the label reads the
                    // weekday of 01/08, then "01/08 01:30", and the note below is added; at 14:00
                    // the shifted date is the same and no note follows.
                    lblCurrentSituation.Text += g_dte.AddHours(-6).ToString("ddd dd/MM") + " " + g_dte.ToString("HH:mm");
                    if (g_dte.AddHours(-6).Date != g_dte.Date) // then it needs an explanation
                    {
                        // Month text such as Aug comes from the current culture, since no culture
                        // is passed.
                        lblCurrentSituation.Text += " (note: this actually takes place in the early hours of " + g_dte.ToString("dd/MMM") + ")";
                    }
                    lblCurrentSituation.Visibility = ViewStates.Visible;
                }
                // Cleared only after every view has its server value, so later user edits are
                // saved.
                retrieving = false;
            });

        }

        /// <summary>
        /// Computes visibility only. The wish list is offered only with a sign-in token and is
        /// unticked without one. All part fields are hidden first, then shown level by level: a
        /// ticked wish list shows the rating, a long show adds the part checkbox, ticking it adds
        /// length and spinner, and position 4 adds starting-at.
        /// </summary>
        protected void SetWishListFields()
        {
            if (ThisApp.token == "")
            {
                chkWishList.Visibility = ViewStates.Gone;
                chkWishList.Checked = false;
            }
            else
            {
                chkWishList.Visibility = ViewStates.Visible;
            }
            chkPartShow.Visibility = ViewStates.Gone;
            lblLengthMins.Visibility = ViewStates.Gone;
            txtLengthMins.Visibility = ViewStates.Gone;
            radWhichPart.Visibility = ViewStates.Gone;
            lblStartingAt.Visibility = ViewStates.Gone;
            txtStartingAt.Visibility = ViewStates.Gone;
            if (chkWishList.Checked)
            {
                txtRating.Visibility = ViewStates.Visible;
                lblRatingHeader.Visibility = ViewStates.Visible;
                lblRatingHeader.Text = "How important is this show to you (out of 100, 100 = must see, 1 = see only if nothing else available):";

                if (g_long_show)
                {
                    chkPartShow.Visibility = ViewStates.Visible;

                    if (chkPartShow.Checked)
                    {
                        lblLengthMins.Visibility = ViewStates.Visible;
                        txtLengthMins.Visibility = ViewStates.Visible;
                        radWhichPart.Visibility = ViewStates.Visible;

                        if (radWhichPart.SelectedItemPosition == 4)
                        {
                            lblStartingAt.Visibility = ViewStates.Visible;
                            txtStartingAt.Visibility = ViewStates.Visible;
                        }
                    }
                }
            }
            else
            {
                txtRating.Visibility = ViewStates.Gone;
                lblRatingHeader.Visibility = ViewStates.Gone;
                lblRatingHeader.Text = "";
            }
        }


        /// <summary>
        /// Opens the calendar screen with a three-entry extra: "N", the show number, and "N".
        /// </summary>
        private void ShowDetails_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this.ApplicationContext, typeof(CalendarViewController));
            List<string> cal = new List<string>();
            cal.Add("N");
            cal.Add(g_show_autoinc.ToString());
            cal.Add("N");
            intent.PutStringArrayListExtra("cal", cal);
            StartActivity(intent);
        }

        /// <summary>
        /// Must run on the UI thread; ShowMessageBox posts it there.
        /// </summary>
        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }

        /// <summary>
        /// Posts to the main looper, so any thread may call it.
        /// </summary>
        public void ShowToast(string text, bool IsLengthShort = false)
        {
            var handler = new Android.OS.Handler(Android.OS.Looper.MainLooper);
            Java.Lang.Runnable runnable = new Java.Lang.Runnable(() =>
            {
                var len = IsLengthShort ? ToastLength.Short : ToastLength.Long;
                Toast.MakeText(this, text, len).Show();
            });
            handler.Post(runnable);
        }

        /// <summary>
        /// Saves the part-show choice for long shows only, skipped while retrieving. Spinner
        /// positions 1 to 4 become F, L, A or S; position 0 means nothing to tell. A length that
        /// does not parse or is not positive blanks the code but leaves called_to_tell_us as it
        /// was.
        /// </summary>
        public void UpdateLongShow()
        {
            if (retrieving)
            {
                return;
            }
            // update details saved in DB that show whether it is a long run or not.
            if (g_long_show)
            {
                FringeService2020 svc = new FringeService2020();
                var called_to_tell_us = chkPartShow.Checked;

                var long_duration_needs_explaining = "";
                var length_entered = "";
                var part_starts_at = "";
                if (called_to_tell_us)
                {
                    if (radWhichPart.SelectedItemPosition == 1)
                    {
                        long_duration_needs_explaining = "F";
                    }
                    else if (radWhichPart.SelectedItemPosition == 2)
                    {
                        long_duration_needs_explaining = "L";
                    }
                    else if (radWhichPart.SelectedItemPosition == 3)
                    {
                        long_duration_needs_explaining = "A";
                    }
                    else if (radWhichPart.SelectedItemPosition == 4)
                    {
                        long_duration_needs_explaining = "S";
                    }
                    else
                    {
                        long_duration_needs_explaining = "";
                        called_to_tell_us = false;
                    }


                    // Stays -1 when the length text is not a whole number, so "abc" and "0" both
                    // blank the code below.
                    int tmp = -1;
                    try
                    {
                        tmp = Convert.ToInt32(txtLengthMins.Text.Trim());
                    }
                    catch
                    {
                        // don't update tmp if the above fails
                    }
                    if (tmp > 0)
                    {
                        length_entered = tmp.ToString();
                    }
                    else
                    {
                        long_duration_needs_explaining = "";
                    }

                    // Reached only when the length was valid, so an invalid length skips the
                    // start-time check and sends an empty start.
                    if (long_duration_needs_explaining == "S")
                    {
                        part_starts_at = txtStartingAt.Text.Trim();
                        // Only HH:mm passes: "21:15" gives hour 21 and minute 15 and is kept;
                        // "25:00" fails the hour range; "9:30" has length 4, becomes empty, and
                        // Substring on the empty string throws into the catch, blanking it.
                        if (part_starts_at.Length != 5)
                        {
                            part_starts_at = "";
                        }
                        try
                        {
                            var hr = Convert.ToInt32(part_starts_at.Substring(0, 2));
                            var mn = Convert.ToInt32(part_starts_at.Substring(3, 2));
                            if (hr < 0 || hr > 23 || mn < 0 || mn > 59 || part_starts_at.Substring(2, 1) != ":")
                            {
                                part_starts_at = "";
                            }
                        }
                        catch
                        {
                            part_starts_at = "";
                        }
                        // An invalid start time clears both the code and the flag, so the server
                        // is told nothing for this part.
                        if (part_starts_at == "")
                        {
                            long_duration_needs_explaining = "";
                            called_to_tell_us = false;
                        }
                    }
                }
                try
                {
                    // Always called for a long show, even when nothing was ticked, so unticking
                    // clears the saved choice; a failure shows the shared error.
                    svc.SetLongShowDetails(ThisApp.token, g_show_autoinc.ToString(), called_to_tell_us, long_duration_needs_explaining, length_entered, part_starts_at);
                }
                catch
                {
                    var utils = new Common();
                    utils.ShowError(this);
                }
            }
        }

        /// <summary>
        /// Forwards the result to Xamarin.Essentials so its permission requests can complete, then
        /// to the base activity.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
