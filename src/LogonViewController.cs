/*
 * Logs a user on either with a typed user id and password or through a Facebook account, and
 * stores the resulting session token and display name in ThisApp's static fields. Facebook sign-in
 * flows from the profile tracker or a stored access token into GetFBEmail, whose Graph callback
 * OnCompleted fills fb_email and fb_name and, when actually_fb_logon is set, calls FacebookLogin.
 * FacebookLogin and ProcessLogin both run the web-service calls on a thread-pool thread and post
 * view changes back with RunOnUiThread. After a successful logon, CheckForCancelledShows either
 * opens CalendarViewController, when cancelled wishlist entries or performances exist, or finishes
 * the activity. CheckAutoLogon, called at the end of OnCreate, replays stored credentials or the
 * stored AutoFacebook flag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Runtime;

using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Org.Json;
using System.Threading;

namespace ElteVex
{
	[Activity(Label = "Log On", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/MyTheme")]
	
	public class LogonViewController : Activity, 
											IFacebookCallback,
											GraphRequest.IGraphJSONObjectCallback
	{
		/// <summary>
		/// Progress indicator shown while a logon runs on a background thread; each path through
		/// FacebookLogin and ProcessLogin hides it again.
		/// </summary>
		private ProgressBar uiv;
		private Button cmdLogon;
		private Button cmdForgotten;
		private Button cmdRegister;
		private Button cmdFacebook;
		private EditText txtUserId;
		private EditText txtPassword;
		private CheckBox chkAutoLogin;
		private CheckBox chkAutoFacebook;
		private TextView lblWarnings;

        /// <summary>
        /// Filled by the Graph callback; prefixed with "FB" to form the account id sent to the
        /// service.
        /// </summary>
        private string fb_email;
		private string fb_name;
        /// <summary>
        /// Set only after a Graph response supplied an e-mail, and cleared when the profile becomes
        /// null; gates CmdFacebook_Click and the automatic Facebook path.
        /// </summary>
        private bool ok_to_fb_login;
		private bool auto_logon;
        /// <summary>
        /// True when the stored AutoFacebook value is "Y"; FacebookLoginErrCheck then leaves the
        /// stored logon details as they are.
        /// </summary>
        private bool auto_fb_logon;
		private bool already_appeared;
		/// <summary>
		/// Decides whether OnCompleted goes straight on to FacebookLogin or only reveals the
		/// Facebook button.
		/// </summary>
		private bool actually_fb_logon;

        LoginButton cmdFBLogin;
        /// <summary>
        /// LoginButton results reach this activity's IFacebookCallback methods only because
        /// OnActivityResult forwards them here.
        /// </summary>
        ICallbackManager mFBCallManager;
        /// <summary>
        /// Raises mOnProfileChanged, handled by mProfileTracker_mOnProfileChanged; started here in
        /// OnCreate and stopped in OnDestroy.
        /// </summary>
        MyProfileTracker mprofileTracker;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            // The SDK is set up before SetContentView because the layout contains the Facebook
            // LoginButton.
            FacebookSdk.ApplicationId = "FACEBOOK_APP_ID_PLACEHOLDER";
            FacebookSdk.SdkInitialize(ApplicationContext);


			// Create your application here
			SetContentView(Resource.Layout.Logon);

            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarLoading);
            uiv.Visibility = ViewStates.Gone;

            cmdLogon = FindViewById<Button>(Resource.Id.cmdLogon);
			cmdForgotten = FindViewById<Button>(Resource.Id.cmdForgotten);
			cmdRegister = FindViewById<Button>(Resource.Id.cmdRegister);
            cmdFacebook = FindViewById<Button>(Resource.Id.cmdFacebook);
            txtUserId = FindViewById<EditText>(Resource.Id.txtUserId);
			txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
			chkAutoLogin = FindViewById<CheckBox>(Resource.Id.chkAutoLogin);
			lblWarnings = FindViewById<TextView>(Resource.Id.lblWarnings);
			lblWarnings.Visibility = ViewStates.Gone;
			chkAutoFacebook = FindViewById<CheckBox>(Resource.Id.chkAutoFacebook);

			cmdLogon.Click += CmdLogon_Click;
			cmdForgotten.Click += CmdForgotten_Click;
			cmdRegister.Click += CmdRegister_Click;
            cmdFacebook.Click += CmdFacebook_Click;
            // Stays hidden until OnCompleted obtains an e-mail address.
            cmdFacebook.Visibility = ViewStates.Gone;

			mprofileTracker = new MyProfileTracker();
            mprofileTracker.mOnProfileChanged += mProfileTracker_mOnProfileChanged;
            mprofileTracker.StartTracking();

			Title = "Log On";

			var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
			SetActionBar(toolbar);
			ActionBar.Title = Title;
			ActionBar.SetDisplayHomeAsUpEnabled(true);
			toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

			txtUserId.SetSingleLine(true);

			//Facebook

            cmdFBLogin = FindViewById<LoginButton>(Resource.Id.login_button);
            // Requesting email lets the later Graph request in GetFBEmail return that field.
            cmdFBLogin.SetReadPermissions(new List<string> { "public_profile", "email" });
			mFBCallManager = CallbackManagerFactory.Create();
			cmdFBLogin.RegisterCallback(mFBCallManager, this);

			// Starts false so that a Graph call triggered only by a stored token does not log on
			// by itself; CheckAutoLogon may set it from the stored flag.
			actually_fb_logon = false;

			// Async, so OnCreate continues as soon as the first stored value is awaited.
			CheckAutoLogon();
		}

        public void OnCancel()
        {
		}

        public void OnError(FacebookException p0)
        {
		}

        public void OnSuccess(Java.Lang.Object p0)
        {
		}

		/// <summary>
		/// Runs when the Graph request from GetFBEmail returns. A missing or empty e-mail, or any
		/// exception while reading the JSON, shows an error and leaves ok_to_fb_login unchanged. A
		/// name already taken from the profile is kept; otherwise first_name and last_name are
		/// joined with a space, and a failure while building that name is ignored.
		/// </summary>
		void GraphRequest.IGraphJSONObjectCallback.OnCompleted(JSONObject json, GraphResponse response)
        {
			var s = json.ToString();

            try
            {
                // GetString throws when the key is absent, which the outer catch turns into the
                // same error message.
                fb_email = json.GetString("email");
				if (fb_email == "" || fb_email == null)
				{
					SetErrorMessage("Cannot Obtain E-mail Address");
					return;
				}

				if (string.IsNullOrEmpty(fb_name))
				{
					try
					{
						fb_name = json.GetString("first_name") + " " + json.GetString("last_name");
					}
					catch{}
				}

                ok_to_fb_login = true;
                cmdFacebook.Visibility = ViewStates.Visible;

                // True only when a profile change or the stored auto flag asked for a real logon.
                if (actually_fb_logon)
                {
                    FacebookLogin();
                }
			}
			catch
            {
                SetErrorMessage("Cannot Obtain E-mail Address");
			}
		}

        /// <summary>
        /// Asks for the first name, last name and e-mail of the current token's user; the response
        /// arrives at OnCompleted because this activity is passed as the callback.
        /// </summary>
        protected void GetFBEmail()
        {
			GraphRequest request = GraphRequest.NewMeRequest(AccessToken.CurrentAccessToken, this);

			Bundle parameters = new Bundle();
			parameters.PutString("fields", "first_name,last_name,email");

			request.Parameters = parameters;
			request.ExecuteAsync();
		}

		/// <summary>
		/// A non-null profile records the trimmed name, marks a real logon and fetches the e-mail.
		/// A null profile, as after logging out, disables and hides the Facebook button.
		/// </summary>
		protected void mProfileTracker_mOnProfileChanged(object sender, OnProfileChangedEventArgs e)
        {
			
            if (e.mProfile != null)
            {
				try 
				{
                    fb_name = e.mProfile.Name.Trim();

					actually_fb_logon = true;

                    GetFBEmail();
                }
                catch (Java.Lang.Exception)
                {
                    
                }
            }
            else
            {
                ok_to_fb_login = false;
                cmdFacebook.Visibility = ViewStates.Gone;
            }

        }

		/// <summary>
		/// Forwarding to the callback manager is what completes the LoginButton flow.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			mFBCallManager.OnActivityResult(requestCode, (int)resultCode, data);
		}

        /// <summary>
        /// Clicks are ignored until an e-mail has been obtained.
        /// </summary>
        private void CmdFacebook_Click(object sender, EventArgs e)
        {
            if (ok_to_fb_login) {
                FacebookLogin();
            }
		}

		protected void FacebookLogin()
		{
			Common utils = new Common();

			uiv.Visibility = ViewStates.Visible;

			// The checkbox is read on the UI thread before queuing, so the worker never touches
			// views.
			bool chkAutoFacebookOn = chkAutoFacebook.Checked;

			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					FacebookLoginErrCheck(chkAutoFacebookOn);

					RunOnUiThread(() => {
						uiv.Visibility = ViewStates.Gone;
					});
				}
				catch
				{
					RunOnUiThread(() => {
						// Generic error with empty title and message, shown for any exception from
						// the service calls.
						utils.ShowError(this, "", "");
						uiv.Visibility = ViewStates.Gone;
					});
				}
			});
		}

		protected void FacebookLoginErrCheck(bool chkAutoFacebookOn)
		{
			ElteVex.FringeSVC.FringeService2020 thissvc = new ElteVex.FringeSVC.FringeService2020();

			int userno = -1;
			string retname = "";
			string err = "";
			bool testpass = false;
			bool firsttime = false;

			Common commonutils = new Common();
			try
			{
				// Stored details are replaced only when the box is ticked and Facebook auto-logon
				// is not already stored; a storage failure is ignored so the logon still proceeds.
				if (chkAutoFacebookOn && !auto_fb_logon)
				{
					commonutils.RemoveLogonDetails();
					commonutils.StoreLogonDetails("AutoFacebook", "Y");
				}
			}
			catch
			{ }

			string token = thissvc.CheckLogon("FB" + fb_email, "", out retname, out userno, out err, "Androidv2", "FACEBOOK", out testpass, out firsttime);

			if (token != "")
			{
				ThisApp.token = token;
				ThisApp.username = retname;

				// For an existing account, the cancelled-shows check decides which screen comes
				// next.
				CheckForCancelledShows();
			}
			else
			{
                int ret = thissvc.RegisterUser("REGISTRATION_KEY_PLACEHOLDER", "FB" + fb_email, fb_name, "", "", out err, "Androidv2", "FACEBOOK");

                // A positive result means registration succeeded.
                if (ret > 0)
				{
					token = thissvc.CheckLogon("FB" + fb_email, "", out retname, out userno, out err, "Androidv2", "FACEBOOK", out testpass, out firsttime);
					if (token != "")
					{
						ThisApp.token = token;
						ThisApp.username = retname;

						RunOnUiThread(() =>
						{
							// A newly registered account goes to Details instead of the
							// cancelled-shows check, and this activity is left open.
							Intent intent = new Intent(ApplicationContext, typeof(Details));
							StartActivity(intent);
						});
					}
					else
					{
						RunOnUiThread(() => {
							SetErrorMessage("An error occurred trying to log onto the account you have just registered, please retry.");
						});
					}
				}
				else
				{
					RunOnUiThread(() => {
						SetErrorMessage(err);
					});
				}
			}
		}

        /// <summary>
        /// Reads the stored username, password and AutoFacebook flag. With a stored Facebook access
        /// token it starts the Graph request and mirrors the flag into actually_fb_logon, so
        /// OnCompleted can log on by itself.
        /// </summary>
        protected async void CheckAutoLogon()
        {
			Common utils = new Common();
			string userid = await utils.GetLogonDetails("username");
            string pword = await utils.GetLogonDetails("password");
		    auto_fb_logon = await utils.GetLogonDetails("AutoFacebook") == "Y";

            if (AccessToken.CurrentAccessToken != null)
            {
				auto_fb_logon = await utils.GetLogonDetails("AutoFacebook") == "Y";
                actually_fb_logon = auto_fb_logon;

                GetFBEmail();
            }


			// && binds tighter than ||, so this reads as: both credentials present, or
			// auto_fb_logon.
			if ((userid != "" && userid != null) && (pword != "" && pword != null) || auto_fb_logon)
			{
				RunOnUiThread(() => {
					if (auto_fb_logon)
                    {
                        // True only if OnCompleted has already run; otherwise the Facebook logon
                        // relies on OnCompleted calling FacebookLogin through actually_fb_logon.
                        if (ok_to_fb_login) {
				            FacebookLogin();
                        }
                    }
					else
                    {
                        txtUserId.Text = userid;
                        txtPassword.Text = pword;
                        // from_auto is true so the replayed credentials are not stored again.
                        ProcessLogin(true);                        
                    }
				});
			}
		}

		protected override void OnDestroy()
		{
			mprofileTracker.StopTracking();
			base.OnDestroy();
		}

		/// <summary>
		/// just_registered is checked before the token because registration also sets a token; in
		/// the other order the activity would finish without opening Details. A non-empty token
		/// otherwise means the user is already logged on, so the screen closes.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			if (ThisApp.return_to_main_menu)
			{
				Finish();
                return;
			}

            if (ThisApp.just_registered)
            {
                ThisApp.just_registered = false;
                Intent intent = new Intent(ApplicationContext, typeof(Details));
                StartActivity(intent);
                return;
            }

			if (ThisApp.token != "")
			{
                Finish();
                return;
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
		/// A touch-down outside the on-screen rectangle of the focused EditText clears its focus
		/// and hides the keyboard; the event is still passed on to the base class.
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
			Intent intent = new Intent(ApplicationContext, typeof(RegisterViewController));

			StartActivity(intent);
		}

		private void CmdForgotten_Click(object sender, EventArgs e)
		{
			Intent intent = new Intent(ApplicationContext, typeof(ResetPasswordViewController));

			StartActivity(intent);
		}

		private void CmdLogon_Click(object sender, EventArgs e)
		{
			ProcessLogin(false);
		}

		/// <summary>
		/// Both fields are trimmed on the UI thread before the worker starts, so "  bob " is sent
		/// and stored as "bob"; spaces at the ends of the password are dropped too.
		/// </summary>
		private void ProcessLogin(bool from_auto)
		{
			int userno = -1;
			string retname = "";
			string err = "";
            bool testpass = false;

			string logonuser = txtUserId.Text.Trim();
			string logonpword = txtPassword.Text.Trim();

			bool firsttime = false;

			Common utils = new Common();
			uiv.Visibility = ViewStates.Visible;

			bool chkAutoLoginOn = chkAutoLogin.Checked;

            ThreadPool.QueueUserWorkItem(o =>
            {
				try
                {
                    ElteVex.FringeSVC.FringeService2020 thissvc = new ElteVex.FringeSVC.FringeService2020();

                    string token = thissvc.CheckLogon(logonuser, logonpword, out retname, out userno, out err, "Androidv2", "", out testpass, out firsttime);

                    if (token == "")
                    {
						RunOnUiThread(() =>
						{
							SetErrorMessage(err);
						});
					}
					else
					{
                        ThisApp.email = logonuser;
						ThisApp.token = token;
						ThisApp.username = retname;

						try
						{
							// Credentials are saved only when the box is ticked and the user typed
							// them.
							if (chkAutoLoginOn && !from_auto)
							{
								utils.RemoveLogonDetails();
								utils.StoreLogonDetails("username", logonuser);
								utils.StoreLogonDetails("password", logonpword);
							}
						}
						catch
						{ }

						// Runs on the worker thread and posts its own UI work.
						CheckForCancelledShows();
					}

                    RunOnUiThread(() => {
                        uiv.Visibility = ViewStates.Gone;
                    });
				}
				catch
                {
                    RunOnUiThread(() => {
						utils.ShowError(this, "", "");
						uiv.Visibility = ViewStates.Gone;
					});
                }
			});
		}

		/// <summary>
		/// Called from worker threads only. An empty array has GetUpperBound(0) of -1, so the test
		/// passes when either array holds at least one element. In that case the calendar is opened
		/// with the list "N", "", "Y" under "cal" and this activity stays open; otherwise it
		/// finishes.
		/// </summary>
		protected void CheckForCancelledShows()
		{
			ElteVex.FringeSVC.FringeService2020 thissvc = new ElteVex.FringeSVC.FringeService2020();

			FringeSVC.EdSearchResult[] res = thissvc.GetCancelledWishlist(ThisApp.token);
            FringeSVC.CalcScheduleItem[] lis = thissvc.GetCancelledPerformances(ThisApp.token);

			RunOnUiThread(() => 
			{
                if (res.GetUpperBound(0) >= 0 || lis.GetUpperBound(0) >= 0 ) {
					Intent intent = new Intent(ApplicationContext, typeof(CalendarViewController));

					List<string> datalist = new List<string>();
					datalist.Add("N");
					datalist.Add("");
					datalist.Add("Y");

					intent.PutStringArrayListExtra("cal", datalist);

					StartActivity(intent);
				
					return;
				}

				Finish();
            });
		}

		/// <summary>
		/// Shows a toast, so it must be called on the UI thread; worker-thread callers wrap it in
		/// RunOnUiThread.
		/// </summary>
		protected void SetErrorMessage(string mess)
		{
			Toast.MakeText(BaseContext, mess, ToastLength.Long).Show();
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Permission results go to Xamarin.Essentials before the base handler.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}

}
