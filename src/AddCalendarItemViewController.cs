/*
 * Adds, edits or deletes one free-text calendar entry through FringeService2020. The entry is
 * keyed by the item number passed in the "addcal" string-list extra, where "-1" means a new entry.
 * OnCreate stores that number in g_autoinc, which decides the title, whether Delete is shown and
 * whether existing values are loaded. Every service call runs on a thread-pool thread and posts
 * its result back with RunOnUiThread, with the progress bar shown in between. A successful save or
 * delete sets the shared changed_from_show flag and closes the screen.
 */
using System;
using System.Collections.Generic;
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
    /// A free-text item on the schedule (a meal, a meeting). The "addcal" extra holds the
    /// calendar item number, or "-1" for a new item.
    /// </summary>
    [Activity(Label = "Calendar Item", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AddCalendarItemViewController : Activity
    {
        private ProgressBar uiv;
        private EditText txtText;
        private EditText txtDate;
        private EditText txtFrom;
        private EditText txtTo;
        private EditText txtPostcode;
        private Button cmdSave;
        private Button cmdDelete;
        /// <summary>
        /// Set once in OnCreate and read by both button handlers; holds the item number as text.
        /// </summary>
        private string g_autoinc;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When the key holds no list the call gives null, and ?? turns that into an empty
            // array so the Count check can run.
            IList<string> prms = Intent.Extras.GetStringArrayList("addcal") ?? new string[] { };
            if (prms.Count < 1) return;
            g_autoinc = prms[0];

            SetContentView(Resource.Layout.AddCalendarItem);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarAddCal);
            uiv.Visibility = ViewStates.Gone;
            txtText = FindViewById<EditText>(Resource.Id.txtText);
            txtDate = FindViewById<EditText>(Resource.Id.txtDate);
            txtFrom = FindViewById<EditText>(Resource.Id.txtFrom);
            txtTo = FindViewById<EditText>(Resource.Id.txtTo);
            txtPostcode = FindViewById<EditText>(Resource.Id.txtPostcode);
            cmdSave = FindViewById<Button>(Resource.Id.cmdSave);
            cmdSave.Click += CmdSave_Click;
            cmdDelete = FindViewById<Button>(Resource.Id.cmdDelete);
            cmdDelete.Click += CmdDelete_Click;
            cmdDelete.Visibility = (g_autoinc == "-1") ? ViewStates.Gone : ViewStates.Visible;

            Title = (g_autoinc == "-1") ? "Add Calendar Item" : "Edit Calendar Item";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            // A new item has nothing to load, so the form stays blank and the progress bar stays
            // hidden.
            if (g_autoinc == "-1") return;

            Common utils = new Common();
            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    // There is no single-item read: the whole calendar comes back, and the loop
                    // below picks the entry whose autoinc matches.
                    CalcScheduleItem[] items = svc.ReadCalendarFromDB(ThisApp.token, false);

                    RunOnUiThread(() =>
                    {
                        var culture = utils.GetCulture();
                        foreach (CalcScheduleItem item in items)
                        {
                            // With no match the fields stay empty. The time boxes take only HH:mm,
                            // so an end on the following day shows just its clock time.
                            if (item.autoinc != g_autoinc) continue;
                            txtText.Text = item.free_text;
                            txtDate.Text = item.date_from.ToString("dd/MM/yyyy", culture);
                            txtFrom.Text = item.date_from.ToString("HH:mm", culture);
                            txtTo.Text = item.date_to.ToString("HH:mm", culture);
                            txtPostcode.Text = item.postcode;
                        }
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
                catch
                {
                    RunOnUiThread(() =>
                    {
                        // Any exception, including a lost connection, shows the default error
                        // dialog and leaves the form as it is.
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
                    // GetGlobalVisibleRect fills outRect with only the on-screen part of the
                    // field; a touch inside it leaves the keyboard up.
                    if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
                    {
                        cfocus.ClearFocus();
                        ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(cfocus.WindowToken, 0);
                    }
                }
            }

            // The event is always passed on, so the tap that hid the keyboard still reaches the
            // view under it.
            return base.DispatchTouchEvent(zevent);
        }

        /// <summary>
        /// A "to" time before the "from" time ends on the next day.
        /// </summary>
        private void CmdSave_Click(object sender, EventArgs e)
        {
            Common utils = new Common();
            var culture = utils.GetCulture();
            // All inputs are read and trimmed here on the UI thread, so the worker lambda below
            // uses only these locals and never touches the views.
            string free_text = txtText.Text.Trim();
            string postcode = txtPostcode.Text.Trim().ToUpper();
            DateTime date_from, date_to;

            if (free_text == "")
            {
                SetErrorMessage("Please enter the text for this item.");
                return;
            }
            // The date and From time are joined with a space and must match dd/MM/yyyy HH:mm
            // exactly, so "9:30" fails while "09:30" passes.
            if (!DateTime.TryParseExact(txtDate.Text.Trim() + " " + txtFrom.Text.Trim(), "dd/MM/yyyy HH:mm", culture, DateTimeStyles.None, out date_from))
            {
                SetErrorMessage("Please enter the date as dd/mm/yyyy and the From time as hh:mm.");
                return;
            }
            // The To time reuses the same date, so a To later than From stays on that day.
            if (!DateTime.TryParseExact(txtDate.Text.Trim() + " " + txtTo.Text.Trim(), "dd/MM/yyyy HH:mm", culture, DateTimeStyles.None, out date_to))
            {
                SetErrorMessage("Please enter the To time as hh:mm.");
                return;
            }
            // Example: From 22:00 and To 01:30 parse to the same day. Because 01:30 is earlier,
            // one day is added and the item runs three and a half hours. Equal times are kept as a
            // zero-length item.
            if (date_to < date_from)
                date_to = date_to.AddDays(1);

            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    string ret = svc.StoreFreeTextOnCalendar(ThisApp.token, g_autoinc, free_text, date_from, date_to, postcode);

                    RunOnUiThread(() =>
                    {
                        // An empty reply is handled as a server-side logoff.
                        // Common.HandleLoggedOffByServer clears the session, sets the
                        // return-to-main-menu flag and finishes this screen.
                        if (ret == "")
                        {
                            utils.HandleLoggedOffByServer(this, uiv);
                            return;
                        }
                        // Set before Finish, so the flag is already raised when the previous
                        // screen resumes.
                        ThisApp.changed_from_show = true;
                        uiv.Visibility = ViewStates.Gone;
                        Finish();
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

        private void CmdDelete_Click(object sender, EventArgs e)
        {
            Common utils = new Common();
            uiv.Visibility = ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    // Only an exception counts as failure here; any reply from the service leads
                    // to the same close as a save.
                    svc.FullyRemoveShowFromCalendar(ThisApp.token, g_autoinc, "-1");

                    RunOnUiThread(() =>
                    {
                        ThisApp.changed_from_show = true;
                        uiv.Visibility = ViewStates.Gone;
                        Finish();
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

        /// <summary>
        /// Shows a long toast and keeps the user on the form, so each validation failure in
        /// CmdSave_Click returns without calling the service.
        /// </summary>
        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }
    }
}
