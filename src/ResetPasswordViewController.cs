/*
 * Shows a reset-password form that checks the typed address, logs a reset request through the web
 * service on a worker thread, and then replaces the form with a confirmation message. A progress
 * bar shows while the call runs. The same text appears whether or not the address is registered.
 * The screen closes itself on resume while ThisApp.return_to_main_menu is set, which MainActivity
 * clears.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Locations;

using ElteVex.FringeSVC;

namespace ElteVex
{
	[Activity(Label = "Reset Password", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ResetPasswordViewController : Activity
    {
        ProgressBar uiv;
        Button cmdRequest;
        EditText txtEMail;
        TextView lblEMail, lblTopLabel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ResetPassword);

            uiv = FindViewById<ProgressBar>(Resource.Id.uiv);
            uiv.Visibility = ViewStates.Gone;

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            Title = "Reset Password";
            ActionBar.Title = "Reset Password";
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Color.Rgb(255, 255, 255));

            cmdRequest = FindViewById<Button>(Resource.Id.cmdRequest);
            cmdRequest.Click += CmdRequest_Click;

            txtEMail = FindViewById<EditText>(Resource.Id.txtEMail);
            lblEMail = FindViewById<TextView>(Resource.Id.lblEMail);
            lblTopLabel = FindViewById<TextView>(Resource.Id.lblTopLabel);

            txtEMail.SetSingleLine(true);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Lets a chain of screens close one by one back to the main menu; MainActivity resets
            // the flag on its own resume.
            if (ThisApp.return_to_main_menu)
                Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's up arrow just closes this screen.
                case global::Android.Resource.Id.Home:
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Tapping outside the focused e-mail box clears its focus and hides the keyboard, and the
        /// touch is still passed on.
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

            return base.DispatchTouchEvent(zevent);
        }

        protected void SetErrorMessage(string mess)
        {
            Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
        }

        private void CmdRequest_Click(object sender, EventArgs e)
        {
            // Only requires an "@" and a "." somewhere: "a@b" is rejected, while "a.b@c" passes.
            if (txtEMail.Text.Contains("@") == false || txtEMail.Text.Contains(".") == false)
            {
                SetErrorMessage("Please enter a valid e-mail address");
                return;
            }

            Common utils = new Common();

            uiv.Visibility = ViewStates.Visible;

            // Read here on the UI thread, so the worker only uses this copy and never touches the
            // text box.
            string email = txtEMail.Text.Trim();

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate (Object state)
            {
                try
                {
                    FringeService2020 fs = new FringeService2020();

                    // The request goes through the logon-attempt log with the type "P"; any
                    // exception from it lands in the catch below.
                    fs.LogLogonAttempt(email, "P", "Androidv2", "");

                    RunOnUiThread(() =>
                    {
                        txtEMail.Visibility = ViewStates.Gone;
                        lblEMail.Visibility = ViewStates.Gone;
                        cmdRequest.Visibility = ViewStates.Gone;

                        // The form is hidden so the request cannot be sent twice from this screen.
                        lblTopLabel.Text = "Thank you. If " + txtEMail.Text.Trim() + " is registered with us, you will be sent details of a temporary password.";
                    });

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
            }));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
