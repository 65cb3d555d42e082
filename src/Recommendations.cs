/*
 * Collects keywords, optional extra details and a wishlist switch, and opens
 * CalendarViewController with them packed as a ten-item string list under the "cal" extra. The
 * extra-details box is visible only while its switch is on, both at creation and after each
 * toggle, and its text is sent only in that state. The activity closes itself on resume when
 * ThisApp.return_to_main_menu is set.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;

namespace ElteVex
{
    [Activity(Label = "Recommendations", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/MyTheme")]
    
    public class Recommendations : Activity
    {
        private Button cmdRecommendations;
        private Switch chkMoreDetails;
        private Switch chkUseWishlist;
        private EditText txtKeywords;
        private EditText txtMoreDetails;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.Recommendations);

			cmdRecommendations = FindViewById<Button>(Resource.Id.cmdRecommendations);
			cmdRecommendations.Click += CmdRecommendations_Click;
			txtKeywords = FindViewById<EditText>(Resource.Id.txtKeywords);
            txtMoreDetails = FindViewById<EditText>(Resource.Id.txtMoreDetails);
            chkMoreDetails = FindViewById<Switch>(Resource.Id.chkMoreDetails);
			chkMoreDetails.CheckedChange += ChkMoreDetails_Click;
			chkUseWishlist = FindViewById<Switch>(Resource.Id.chkUseWishlist);
			// The wishlist is used by default.
			chkUseWishlist.Checked = true;

			Title = "Recommendations";

			var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
			SetActionBar(toolbar);
			ActionBar.Title = Title;
			ActionBar.SetDisplayHomeAsUpEnabled(true);
			toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            // Applies the switch's starting state; the CheckedChange handler only covers later
            // toggles.
            SetMoreDetailsVisibility();
		}

        protected override void OnResume()
        {
            base.OnResume();

            // Lets a request to return to the main menu close this screen too.
            if (ThisApp.return_to_main_menu) {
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

		private void ChkMoreDetails_Click(object sender, EventArgs e)
		{
			SetMoreDetailsVisibility();
		}

		private void SetMoreDetailsVisibility()
		{
			if (chkMoreDetails.Checked)
			{
				txtMoreDetails.Visibility = ViewStates.Visible;
			}
			else
			{
				txtMoreDetails.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Items 0 to 6 are fixed values, item 7 is the trimmed keywords, item 8 is the trimmed
		/// details or "" while the switch is off, and item 9 is "Y" or "N" for the wishlist. For
		/// example, keywords " jazz " with details off and the wishlist on end the list with
		/// "jazz", "", "Y".
		/// </summary>
		private void CmdRecommendations_Click(object sender, EventArgs e)
		{
			Intent intent = new Intent(ApplicationContext, typeof(CalendarViewController));

			List<string> datalist = new List<string>();
            datalist.Add("N");
			datalist.Add("-1");
			datalist.Add("N");
			datalist.Add("");
			datalist.Add("");
			datalist.Add("");
			datalist.Add("Y");
            datalist.Add(txtKeywords.Text.Trim());
            datalist.Add(chkMoreDetails.Checked ? txtMoreDetails.Text.Trim() : "");
            datalist.Add(chkUseWishlist.Checked ? "Y" : "N");

			intent.PutStringArrayListExtra("cal", datalist);

			StartActivity(intent);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Permission results go to Xamarin.Essentials before the base handler.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
    }
}
