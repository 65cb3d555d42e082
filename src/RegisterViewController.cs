/*
 * Registers a new e-mail account, logs on to it straight away and returns to LogonViewController,
 * which starts this activity. CmdRegister_Click validates the form on the UI thread, copies the
 * field values, then runs SaveFields on a thread-pool thread: RegisterUser, then CheckLogon with
 * the same e-mail and first password, then an optional opt-in save. On success it sets
 * ThisApp.token, username and just_registered and finishes, so LogonViewController.OnResume opens
 * Details. Service failures are reported in a toast through RunOnUiThread.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ElteVex.FringeSVC;

namespace ElteVex
{
	[Activity(Label = "Log On", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/MyTheme")]
	
	public class RegisterViewController : Activity
	{
		private ProgressBar uiv;
		private Button cmdRegister;
		private EditText txtEmail;
		private EditText txtName;
		private EditText txtPassword1;
		private EditText txtPassword2;
		private Switch chkAgree;
		private Switch chkAgreeEmail;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.Register);

			uiv = FindViewById<ProgressBar>(Resource.Id.progressBarLoading);
			uiv.Visibility = ViewStates.Gone;

			cmdRegister = FindViewById<Button>(Resource.Id.cmdRegister);
			txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
			txtPassword1 = FindViewById<EditText>(Resource.Id.txtPassword1);
			txtName = FindViewById<EditText>(Resource.Id.txtName);
			txtPassword2 = FindViewById<EditText>(Resource.Id.txtPassword2);
			chkAgree = FindViewById<Switch>(Resource.Id.chkAgree);
			chkAgreeEmail = FindViewById<Switch>(Resource.Id.chkAgreeEmail);

			cmdRegister.Click += CmdRegister_Click;

			Title = "Register";

			var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
			SetActionBar(toolbar);
			ActionBar.Title = Title;
			ActionBar.SetDisplayHomeAsUpEnabled(true);
			toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

			txtEmail.SetSingleLine(true);
			txtName.SetSingleLine(true);
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Lets a request to return to the main menu close this screen too.
			if (ThisApp.return_to_main_menu)
			{
				Finish();
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			//called when user selects an ActionBar icon
			if (item.ItemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// A touch-down outside the focused EditText's on-screen rectangle clears focus and hides
		/// the keyboard; the event is still dispatched.
		/// </summary>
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
					if (!outRect.Contains((int)zevent.RawX, (int)zevent.RawY))
					{
						cfocus.ClearFocus();
                        ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(cfocus.WindowToken, 0);
					}
				}
			}

			return base.DispatchTouchEvent(zevent);
		}

        private void CmdRegister_Click(object sender, EventArgs e)
        {
            // Validation runs first, so the progress bar appears only for forms that pass the
            // checks.
            if (!ValidateFields())
                return;

			Common utils = new Common();

            uiv.Visibility = ViewStates.Visible;

			string email = txtEmail.Text.Trim();
			string name = txtName.Text.Trim();
            string pass1 = txtPassword1.Text.Trim();
            string pass2 = txtPassword2.Text.Trim();
			// Values are copied on the UI thread because the worker must not read views.
			bool agree_email = chkAgreeEmail.Checked;

            ThreadPool.QueueUserWorkItem(o =>
            {
				try
                {
                    SaveFields(email, name, pass1, pass2, agree_email);

                    RunOnUiThread(() => {
                        uiv.Visibility = ViewStates.Gone;
                    });
				}
				catch
                {
                    RunOnUiThread(() => {
						// Generic error with empty title and message, shown for any exception from
						// SaveFields.
						utils.ShowError(this, "", "");
						uiv.Visibility = ViewStates.Gone;
					});
                }
			});

        }

        /// <summary>
        /// Runs on the worker thread. ValidateFields only checks that both passwords are non-empty;
        /// the two values go to RegisterUser as they are. A result of zero or less, or an empty
        /// token from the following logon, shows the service's message and stops.
        /// </summary>
        protected void SaveFields(string email, string name, string pass1, string pass2, bool agree_email)
        {
            string errmess = "";
            string retname = "";
            string ret_err = "";
            int userno = -1;
			bool testpass = false;
			bool firsttime = false;

            FringeSVC.FringeService2020 thissvc = new FringeSVC.FringeService2020();

            int ret = thissvc.RegisterUser("REGISTRATION_KEY_PLACEHOLDER", email, name, pass1, pass2, out errmess, "Androidv2", "");

            if (ret <= 0) {
				RunOnUiThread(() =>
				{
					SetErrorMessage(errmess);
				});
                return;
			}

			// Logs on with the first password, the one just registered.
			string token = thissvc.CheckLogon(email, pass1, out retname, out userno, out ret_err, "Androidv2", "", out testpass, out firsttime);

            if (token == "")
            {
				RunOnUiThread(() =>
				{
					SetErrorMessage(ret_err);
				});
                return;
            }

			// The opt-in is saved only after a token exists, since the call needs it.
			if (agree_email)
				thissvc.SaveOptIn(token, true);

			ThisApp.token = token;
			ThisApp.username = retname;
			// Consumed and cleared by LogonViewController.OnResume, which then opens Details.
			ThisApp.just_registered = true;

			RunOnUiThread(() => {
				Finish();
			});
		}

		protected void SetErrorMessage(string mess)
		{
			Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
		}

		/// <summary>
		/// Reports only the first failing check, in this order: e-mail, name, both passwords,
		/// agreement. Whitespace-only input counts as empty because each value is trimmed.
		/// </summary>
		protected bool ValidateFields()
		{
			if (txtEmail.Text.Trim() == "")
			{
				SetErrorMessage("Please enter your e-mail address.");
				return false;
			}
			if (txtName.Text.Trim() == "")
			{
				SetErrorMessage("Please enter your name.");
				return false;
			}
			if (txtPassword1.Text.Trim() == "" || txtPassword2.Text.Trim() == "")
			{
				SetErrorMessage("Please enter a password to use in both password boxes");
				return false;
			}
			if (!chkAgree.Checked)
			{
				SetErrorMessage("You must agree to the terms shown on screen before you can register.");
				return false;
			}
			return true;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Permission results go to Xamarin.Essentials before the base handler.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
