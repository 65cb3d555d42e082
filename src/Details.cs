/*
 * Loads the signed-in user's DBUser record from FringeService2020 on a pool thread and shows the
 * name, stay dates and scheduling numbers in edit boxes. Save sends them back. The loaded record
 * is kept in g_user, and Save writes the parsed box values into it before sending, so fields with
 * no box go back with their loaded values. Both calls treat an unrecognised session as a server
 * logoff and any exception as a connection error. After a successful save the shared username is
 * updated and the screen closes.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// My Details: the user's name, stay dates and scheduling preferences, loaded from and saved
    /// to the service. Fields not shown here are saved back as they were loaded.
    /// </summary>
    [Activity(Label = "My Details", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class Details : Activity
    {
        private ProgressBar uiv;
        private EditText txtName;
        private EditText txtFrom;
        private EditText txtTo;
        private EditText txtMinGap;
        private EditText txtMinSleep;
        private EditText txtSpeed;
        private EditText txtMaxShows;
        private EditText txtBudget;
        private Button cmdSave;
        /// <summary>
        /// Null until a load succeeds, so Save does nothing while loading or after a failed load.
        /// </summary>
        private DBUser g_user;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Details);

            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarDetails);
            // Visible from the start because the load is queued at the end of OnCreate.
            uiv.Visibility = ViewStates.Visible;
            txtName = FindViewById<EditText>(Resource.Id.txtName);
            txtFrom = FindViewById<EditText>(Resource.Id.txtFrom);
            txtTo = FindViewById<EditText>(Resource.Id.txtTo);
            txtMinGap = FindViewById<EditText>(Resource.Id.txtMinGap);
            txtMinSleep = FindViewById<EditText>(Resource.Id.txtMinSleep);
            txtSpeed = FindViewById<EditText>(Resource.Id.txtSpeed);
            txtMaxShows = FindViewById<EditText>(Resource.Id.txtMaxShows);
            txtBudget = FindViewById<EditText>(Resource.Id.txtBudget);
            cmdSave = FindViewById<Button>(Resource.Id.cmdSave);
            cmdSave.Click += CmdSave_Click;

            Title = "My Details";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            Common utils = new Common();
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    DBUser user = new DBUser();
                    svc.GetUserDetailsFromDB(ThisApp.token, ref user);

                    RunOnUiThread(() =>
                    {
                        // The service fills the record through the ref parameter. A usernumber of
                        // zero or less is handled as a server logoff, and this check is the only
                        // failure test on the loaded data.
                        if (user.usernumber <= 0)
                        {
                            utils.HandleLoggedOffByServer(this, uiv);
                            return;
                        }
                        g_user = user;
                        var culture = utils.GetCulture();
                        txtName.Text = user.name;
                        // Dates and numbers are written with the en-GB culture that Save parses
                        // with, so unedited boxes hold text that Save accepts. Any time of day on
                        // the stay dates is dropped from the display.
                        txtFrom.Text = user.from.ToString("dd/MM/yyyy", culture);
                        txtTo.Text = user.to.ToString("dd/MM/yyyy", culture);
                        txtMinGap.Text = user.min_gap.ToString(culture);
                        txtMinSleep.Text = user.min_sleep.ToString(culture);
                        txtSpeed.Text = user.speed.ToString(culture);
                        txtMaxShows.Text = user.max_shows_per_day.ToString(culture);
                        txtBudget.Text = user.max_budget.ToString(culture);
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
                    // GetGlobalVisibleRect gives only the on-screen part of the focused box; a
                    // touch inside it keeps the keyboard open.
                    if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
                    {
                        cfocus.ClearFocus();
                        ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(cfocus.WindowToken, 0);
                    }
                }
            }

            // The event is always passed on, so the tap still reaches the view under it.
            return base.DispatchTouchEvent(zevent);
        }

        private void CmdSave_Click(object sender, EventArgs e)
        {
            // Nothing to save until the details have loaded.
            if (g_user == null) return;

            Common utils = new Common();
            var culture = utils.GetCulture();
            DateTime from, to;
            int min_gap, max_shows;
            double min_sleep, speed, budget;

            // Boxes are checked in screen order. The first failure shows its toast and stops, so
            // nothing is sent until all seven parsed boxes are valid.
            if (!DateTime.TryParseExact(txtFrom.Text.Trim(), "dd/MM/yyyy", culture, DateTimeStyles.None, out from))
            {
                SetErrorMessage("Please enter the Stay From date as dd/mm/yyyy.");
                return;
            }
            if (!DateTime.TryParseExact(txtTo.Text.Trim(), "dd/MM/yyyy", culture, DateTimeStyles.None, out to))
            {
                SetErrorMessage("Please enter the Stay To date as dd/mm/yyyy.");
                return;
            }
            // The same day for both ends is allowed; only an end before the start is refused.
            if (to < from)
            {
                SetErrorMessage("The Stay To date cannot be before the Stay From date.");
                return;
            }
            // NumberStyles.Integer allows surrounding spaces and a leading sign, so "-5" passes;
            // no range is checked here.
            if (!int.TryParse(txtMinGap.Text.Trim(), NumberStyles.Integer, culture, out min_gap))
            {
                SetErrorMessage("Please enter the Min Gap as a whole number of minutes.");
                return;
            }
            // NumberStyles.Float with en-GB accepts "7.5" and "1e1" but refuses "7,5" and
            // thousands separators, because no thousands flag is set.
            if (!double.TryParse(txtMinSleep.Text.Trim(), NumberStyles.Float, culture, out min_sleep))
            {
                SetErrorMessage("Please enter the Min Sleep as a number of hours.");
                return;
            }
            if (!double.TryParse(txtSpeed.Text.Trim(), NumberStyles.Float, culture, out speed))
            {
                SetErrorMessage("Please enter the Walking Speed as a number.");
                return;
            }
            if (!int.TryParse(txtMaxShows.Text.Trim(), NumberStyles.Integer, culture, out max_shows))
            {
                SetErrorMessage("Please enter the Max Shows a Day as a whole number.");
                return;
            }
            if (!double.TryParse(txtBudget.Text.Trim(), NumberStyles.Float, culture, out budget))
            {
                SetErrorMessage("Please enter the Budget as a number.");
                return;
            }

            DBUser user = g_user;
            // The name is not validated and may be saved empty.
            user.name = txtName.Text.Trim();
            user.from = from;
            user.to = to;
            user.min_gap = min_gap;
            user.min_sleep = min_sleep;
            user.speed = speed;
            user.max_shows_per_day = max_shows;
            user.max_budget = budget;

            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    // A false reply is handled like a failed load, as a server logoff.
                    bool saved = svc.SaveUserDetailsToDB(ThisApp.token, user);

                    RunOnUiThread(() =>
                    {
                        if (!saved)
                        {
                            utils.HandleLoggedOffByServer(this, uiv);
                            return;
                        }
                        // Updated only after the server accepts the save, so the app-wide name
                        // matches what was stored.
                        ThisApp.username = user.name;
                        uiv.Visibility = ViewStates.Gone;
                        Finish();
                    });
                }
                catch
                {
                    // An exception leaves the edits in the boxes, so the user can tap Save again.
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
            });
        }

        /// <summary>
        /// Shows a long toast on BaseContext; the user stays on the form.
        /// </summary>
        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }
    }
}
