/*
 * Serves as the launcher screen. It builds a menu list from the login state held in ThisApp and
 * turns each tapped entry or search submission into an Intent for another activity, with options
 * passed as a string list extra. Each menu entry carries a "MAIN~"-prefixed code that ProcessMenu
 * strips and matches, and blank entries act as separators that do nothing. OnResume rebuilds the
 * menu every time so a logon or logoff elsewhere shows up. The Nearby entry chains a Play Services
 * check, a permission dialog that may resume through OnRequestPermissionsResult, and a last-known
 * location saved in ThisApp before opening the calendar screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Gms.Location;
using Android.Gms.Common;
using Android.Graphics;
using Android.Views.InputMethods;

using ElteVex.FringeSVC;

namespace ElteVex
{
	[Activity(Label = "SyvaTec", MainLauncher = true, Theme = "@style/MyTheme", Icon = "@drawable/LaunchIcon", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class MainActivity : Activity
    {
        TextView lblWarnings;
        /// <summary>
        /// Static, so it outlives the activity instance; each OnCreate replaces it with a fresh
        /// list and binds a new adapter to it, and InitDropDowns refills it in place.
        /// </summary>
        static List<TableItem> tableItems;
        ListView tableMenu;
        TableSource adp;
        static bool already_shown = false;
        SearchView barSearch;
        /// <summary>
        /// Set only when the user answers Yes in the permission dialog, so
        /// OnRequestPermissionsResult knows whether to carry on with the nearby search.
        /// </summary>
        bool wait_for_location_permission = false;
        FusedLocationProviderClient fusedLocationProviderClient;
        /// <summary>
        /// Created on first use in GetLastLocationFromDevice and reused for every later update
        /// request.
        /// </summary>
        FusedLocationProviderCallback flpc;
        ThisApp app;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            new ThisApp();

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main2);

            lblWarnings = FindViewById<TextView>(Resource.Id.lblWarnings);

            tableMenu = FindViewById<ListView>(Resource.Id.tableMenu);
            tableItems = new List<TableItem>();
            adp = new TableSource(this, tableItems);
            tableMenu.Adapter = adp;
            tableMenu.ItemClick += Lst_ItemClick;

            barSearch = FindViewById<SearchView>(Resource.Id.barSearch);
            barSearch.KeyPress += SearchKeyPress;
            barSearch.QueryTextSubmit += BarSearch_SearchClick;

            // Used by GetLastLocationFromDevice; creating it here avoids building a new client on
            // each Nearby tap.
            fusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(this);

            InitApp();
        }

        /// <summary>
        /// Runs after OnCreate and on every return to this screen, which is how changes made by
        /// other activities reach the menu.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // Clearing the flag here stops other screens from finishing on their own resume once
            // the user is back at the main menu.
            if (ThisApp.return_to_main_menu)
                ThisApp.return_to_main_menu = false;

            // Rebuilt on each resume because the entries depend on ThisApp.token, which the logon
            // screen and the Log Out entry change.
            InitDropDowns();

            if (ThisApp.username == "")
                CheckAutoLogon();
        }

        /// <summary>
        /// Once ThisApp.auto_checked_logon is set, later resumes skip the stored-details lookup, so
        /// the logon screen opens on its own at most once while that flag stays set.
        /// </summary>
        async void CheckAutoLogon()
        {
            if (!ThisApp.auto_checked_logon)
            {
                ThisApp.auto_checked_logon = true;

                Common utils = new Common();
                string userid = await utils.GetLogonDetails("username");
                string pword = await utils.GetLogonDetails("password");
                bool auto_fb = (await utils.GetLogonDetails("AutoFacebook") == "Y") ? true : false;

                // Opens the logon screen when both a stored username and password are non-empty,
                // or when the stored "AutoFacebook" value is exactly "Y"; a null or empty value
                // for either credential falls back to that flag alone.
                if ((userid != "" && userid != null && pword != "" && pword != null) || auto_fb)
                {
                    Intent intent = new Intent(this.ApplicationContext, typeof(LogonViewController));
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// A finger-down outside the focused text box clears its focus and hides the soft keyboard,
        /// so tapping elsewhere dismisses typing.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent zevent)
        {
            if (zevent.Action == MotionEventActions.Down)
            {
                View v = CurrentFocus;
                if (v is EditText)
                {
                    Rect outRect = new Rect();
                    v.GetGlobalVisibleRect(outRect);

                    if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
                    {
                        v.ClearFocus();
                        InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(v.WindowToken, 0);
                    }
                }
            }

            // The event is always passed on, so the tap still reaches the view that was touched.
            return base.DispatchTouchEvent(zevent);
        }

        /// <summary>
        /// Returns true only when both fine and coarse location are already granted. Otherwise it
        /// queues a dialog and returns false at once, and the outcome arrives later through the
        /// dialog buttons or OnRequestPermissionsResult.
        /// </summary>
        public bool CheckPermission()
        {
            // Reset first so a Yes from an earlier dialog cannot make a later permission result
            // restart the nearby search.
            wait_for_location_permission = false;

            if (Android.Support.V4.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted
               || Android.Support.V4.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
            {
                // The caller runs on a thread-pool thread, and a dialog has to be built and shown
                // on the UI thread.
                RunOnUiThread(() =>
                {
                    var alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Permissions");
                    alert.SetMessage("SyvaTec will need permission to access your Location. Will you grant this (your device will ask you again)?");

                    alert.SetPositiveButton("Yes", (sender, e) =>
                    {
                        wait_for_location_permission = true;

                        String[] perms = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };
                        RequestPermissions(perms, 0);
                        return;
                    });

                    alert.SetNegativeButton("No", (sender, e) =>
                    {
                        // Declining still opens the nearby calendar, just without fetching a fresh
                        // location.
                        ContinueToNearby();
                        return;
                    });

                    alert.Show();
                });

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Opens the calendar screen with the list "Y", "", "N"; it differs from the My Schedule
        /// entry only in the first element.
        /// </summary>
        protected void ContinueToNearby()
        {
            Intent intent = new Intent(this.ApplicationContext, typeof(CalendarViewController));
            List<string> extra_data = new List<string>();
            extra_data.Add("Y");
            extra_data.Add("");
            extra_data.Add("N");
            intent.PutStringArrayListExtra("cal", extra_data);
            StartActivity(intent);
        }

        /// <summary>
        /// Stores the device's last known position in ThisApp, or -999 for both coordinates when
        /// none is returned or the lookup throws.
        /// </summary>
        protected async System.Threading.Tasks.Task GetLastLocationFromDevice()
        {
            try
            {
                Android.Locations.Location location = await this.fusedLocationProviderClient.GetLastLocationAsync();

                if (location == null)
                {
                    ThisApp.loc_longitude = -999;
                    ThisApp.loc_latitude = -999;
                }
                else
                {
                    ThisApp.loc_longitude = location.Longitude;
                    ThisApp.loc_latitude = location.Latitude;

                    try
                    {
                        // Intervals are in milliseconds: 300000 is five minutes between updates
                        // and 120000 is the two-minute floor.
                        LocationRequest locationRequest = new LocationRequest().SetPriority(LocationRequest.PriorityHighAccuracy).SetInterval(300000).SetFastestInterval(120000);

                        // Kept in a field so the callback stays referenced while updates are
                        // registered, and made once: a later request with the same callback
                        // replaces the earlier one instead of adding another.
                        flpc = flpc ?? new FusedLocationProviderCallback(this);

                        // With a null looper the fused client delivers callbacks on the calling
                        // thread's looper; this method runs from a thread-pool thread, so the
                        // request is made from the UI thread instead.
                        RunOnUiThread(async () =>
                        {
                            await this.fusedLocationProviderClient.RequestLocationUpdatesAsync(locationRequest, flpc, null);
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                ThisApp.loc_latitude = -999;
                ThisApp.loc_longitude = -999;
            }
        }

        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }

        /// <summary>
        /// Returns true only on ConnectionResult.Success. A user-resolvable problem also shows a
        /// toast with the code and its text, and any other failure returns false without a message.
        /// </summary>
        public bool IsGooglePlayServicesInstalled()
        {
            int queryResult = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (queryResult == ConnectionResult.Success)
            {
                return true;
            }

            if (GoogleApiAvailability.Instance.IsUserResolvableError(queryResult))
            {
                string errorString = GoogleApiAvailability.Instance.GetErrorString(queryResult);

                // Called from a worker thread in ProcessMenu, so the toast is posted to the UI
                // thread.
                RunOnUiThread(() =>
                {
                    SetErrorMessage("There is a problem with Google Play Services on this device: " + queryResult.ToString() + " - " + errorString); 
                });
            }

            return false;
        }

        protected void InitApp()
        {
            app = new ThisApp();
        }

        /// <summary>
        /// Sends the query with "N", "N"; SearchKeyPress builds the same list, so Enter and the
        /// submit button give the same search.
        /// </summary>
        void BarSearch_SearchClick(object sender, System.EventArgs e)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(barSearch.WindowToken, 0);

            Intent intent = new Intent(this.ApplicationContext, typeof(SearchViewController));
            List<string> extra_data = new List<string>();
            extra_data.Add(barSearch.Query);
            extra_data.Add("N");
            extra_data.Add("N");
            intent.PutStringArrayListExtra("srch", extra_data);
            StartActivity(intent);
        }

        /// <summary>
        /// Acts only on the key-down of Enter and marks it handled, so the key-up and every other
        /// key go on to the search view as usual.
        /// </summary>
        protected void SearchKeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.Event.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(barSearch.WindowToken, 0);

                    Intent intent = new Intent(this.ApplicationContext, typeof(SearchViewController));
                    List<string> extra_data = new List<string>();
                    extra_data.Add(barSearch.Query);
                    extra_data.Add("N");
                    extra_data.Add("N");
                    intent.PutStringArrayListExtra("srch", extra_data);
                    StartActivity(intent);
                    e.Handled = true;
                }
                else
                    e.Handled = false;
            }
            else
                e.Handled = false;
        }

        /// <summary>
        /// The tapped position indexes tableItems directly, which works because the adapter shows
        /// that list in the same order.
        /// </summary>
        private void Lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ProcessMenu(tableItems[e.Position].status);
        }

        public void ProcessMenu(string menucode)
        {
            // A bare "MAIN~" is a separator row, since AddTableItem prefixes every code, blank
            // ones included.
            if (menucode == "MAIN~")
                return;

            // Removes the five-character prefix, for example "MAIN~NEARBY" becomes "NEARBY"; codes
            // without "MAIN~" are ignored.
            if (menucode.Contains("MAIN~"))
                menucode = menucode.Substring(5);
            else
                return;

            if (menucode == "LOGON")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(LogonViewController));
                StartActivity(intent);
            }
            else if (menucode == "BROWSE")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(BrowseSelection));
                StartActivity(intent);
            }
            else if (menucode == "NEARBY")
            {
                // Run off the UI thread because the location lookup is awaited. If Play Services
                // is missing, the location step is skipped and the calendar still opens.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(async delegate (Object state)
                {
                    if (this.IsGooglePlayServicesInstalled())
                    {
                        // A false result ends this path, and the dialog's buttons or
                        // OnRequestPermissionsResult decide what happens next.
                        if (CheckPermission())
                            await GetLastLocationFromDevice();
                        else
                            return;
                    }

                    RunOnUiThread(() =>
                    {
                        ContinueToNearby();
                    });
                }));
            }
            else if (menucode == "RANDOM")
            {
                // Any exception while building or starting the intent is reported through
                // Common.ShowError on the UI thread.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(async delegate (Object state)
                {
                    {
                        try
                        {
                            Intent intent = new Intent(this.ApplicationContext, typeof(ShowViewController));
                            List<string> extra_data = new List<string>();
                            extra_data.Add("RANDOM");
                            extra_data.Add("");
                            extra_data.Add("");
                            extra_data.Add("");
                            extra_data.Add("");
                            intent.PutStringArrayListExtra("show", extra_data);
                            StartActivity(intent);
                        }
                        catch
                        {
                            RunOnUiThread(() =>
                            {
                                Common utils = new Common();
                                utils.ShowError(this);
                            });
                        }
                    };
                }));
            }
            else if (menucode == "SCHEDULE")
            {
                // Same calendar screen as Nearby, but the first element is "N".
                Intent intent = new Intent(this.ApplicationContext, typeof(CalendarViewController));
                List<string> extra_data = new List<string>();
                extra_data.Add("N");
                extra_data.Add("");
                extra_data.Add("N");
                intent.PutStringArrayListExtra("cal", extra_data);
                StartActivity(intent);
            }
            else if (menucode == "WISHLIST")
            {
                // Wishlist and Wishlist not on Schedule both send an empty query and "Y", and
                // differ only in the third element.
                Intent intent = new Intent(this.ApplicationContext, typeof(SearchViewController));
                List<string> extra_data = new List<string>();
                extra_data.Add("");
                extra_data.Add("Y");
                extra_data.Add("N");
                intent.PutStringArrayListExtra("srch", extra_data);
                StartActivity(intent);
            }
            else if (menucode == "WISHLIST_NOT_SCHEDULE")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(SearchViewController));
                List<string> extra_data = new List<string>();
                extra_data.Add("");
                extra_data.Add("Y");
                extra_data.Add("Y");
                intent.PutStringArrayListExtra("srch", extra_data);
                StartActivity(intent);
            }
            else if (menucode == "DETAILS")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Details));
                StartActivity(intent);
            }
            else if (menucode == "FRINGETRAIL")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(FringeTrail));
                StartActivity(intent);
            }
            else if (menucode == "RECOMMENDATIONS")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Recommendations));
                StartActivity(intent);
            }
            else if (menucode == "HELP")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Help));
                List<string> weburl = new List<string>();
                weburl.Add("https://www.festivalguide.example/HelpIOS.aspx");
                weburl.Add("Help");
                intent.PutStringArrayListExtra("help", weburl);
                StartActivity(intent);
            }
            else if (menucode == "FAQ")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Help));
                List<string> weburl = new List<string>();
                weburl.Add("https://www.festivalguide.example/FringeFAQ.aspx");
                weburl.Add("Fringe FAQ");
                intent.PutStringArrayListExtra("help", weburl);
                StartActivity(intent);
            }
            else if (menucode == "MAP")
            {
                // Sends -999, the same value this class stores when no location is known.
                Intent intent = new Intent(this.ApplicationContext, typeof(MapViewController));
                List<string> extra_data = new List<string>();
                extra_data.Add("-999");
                extra_data.Add("");
                intent.PutStringArrayListExtra("map", extra_data);
                StartActivity(intent);
            }
            else if (menucode == "ABOUT")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(AboutViewController));
                StartActivity(intent);
            }
            else if (menucode == "STATS")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(StatsViewController));
                StartActivity(intent);
            }
            else if (menucode == "HISTORY")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Help));
                List<string> weburl = new List<string>();
                weburl.Add("https://www.festivalguide.example/timeline.aspx");
                weburl.Add("History");
                intent.PutStringArrayListExtra("help", weburl);
                StartActivity(intent);
            }
            else if (menucode == "NEWS")
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(Help));
                List<string> weburl = new List<string>();
                weburl.Add("https://www.festivalguide.example/News.aspx");
                weburl.Add("News");
                intent.PutStringArrayListExtra("help", weburl);
                StartActivity(intent);
            }
            else if (menucode == "LOGOFF")
            {
                // Clearing the token makes InitDropDowns show the logon entry again and drop the
                // signed-in entries and Log Out.
                ThisApp.token = "";
                ThisApp.username = "";
                Common utils = new Common();
                utils.RemoveLogonDetails();
                InitDropDowns();
            }
        }

        /// <summary>
        /// Every row gets the "MAIN~" prefix; a blank label and code form a separator that
        /// ProcessMenu ignores.
        /// </summary>
        protected void AddTableItem(string item_disp, string item_desc)
        {
            tableItems.Add(new TableItem(item_disp, "MAIN~" + item_desc));
        }

        /// <summary>
        /// The menu order depends on ThisApp.token: Logon first when it is empty, and the personal
        /// section, welcome label and Log Out only when it is set.
        /// </summary>
        protected void InitDropDowns()
        {
            // Cleared in place because the adapter holds this same list, so refilling it and
            // notifying is enough.
            tableItems.Clear();

            if (ThisApp.token == "")
            {
                AddTableItem("Logon / Register", "LOGON");
                AddTableItem("", "");
            }

            AddTableItem("Browse", "BROWSE");
            AddTableItem("Nearby Shows", "NEARBY");
            AddTableItem("Random Show", "RANDOM");
            AddTableItem("", "");

            if (ThisApp.token != "")
            {
                lblWarnings.Text = "Welcome " + ThisApp.username;
                lblWarnings.Visibility = ViewStates.Visible;
                AddTableItem("My Schedule", "SCHEDULE");
                AddTableItem("My Wishlist", "WISHLIST");
                AddTableItem("Wishlist not on Schedule", "WISHLIST_NOT_SCHEDULE");
                AddTableItem("My Details", "DETAILS");
                AddTableItem("", "");
                AddTableItem("Recommendations!", "RECOMMENDATIONS");
                AddTableItem("Fringe Trail", "FRINGETRAIL");
                AddTableItem("", "");
            }
            else
                lblWarnings.Visibility = ViewStates.Gone;

            AddTableItem("What's New!", "NEWS");
            AddTableItem("", "");
            AddTableItem("Help", "HELP");
            AddTableItem("Fringe FAQ", "FAQ");
            AddTableItem("Fringe Stats", "STATS");
            AddTableItem("Map", "MAP");
            AddTableItem("", "");
            AddTableItem("History", "HISTORY");
            AddTableItem("About", "ABOUT");

            if (ThisApp.token != "")
                AddTableItem("Log Out", "LOGOFF");

            // The adapter must be told on the UI thread. Selecting row 0 scrolls back to the top
            // of the rebuilt list.
            RunOnUiThread(() =>
            {
                adp.NotifyDataSetChanged();
                tableMenu.SetSelection(0);
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The user said Yes in CheckPermission's dialog: once the phone has granted it, the
            // nearby search goes on from where it stopped.
            if (wait_for_location_permission && grantResults.All(g => g == Android.Content.PM.Permission.Granted))
                ProcessMenu("MAIN~NEARBY");
        }
    }
}
