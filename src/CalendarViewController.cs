/*
 * Drives one Android screen that fills a single list, tableItems, in one of five modes picked from
 * the "cal" string-list extra: cancelled shows, performances of one show, shows near a location,
 * recommendations, or the user's own schedule. OnCreate parses the extra into mode fields and
 * wires the views. OnResume then runs the matching Display method on a thread-pool thread, which
 * calls the FringeService2020 service, rebuilds tableItems and posts adapter refreshes and label
 * text back with RunOnUiThread. Each row carries a status string and up to three link values, and
 * Lst_ItemClick dispatches on that status to other screens, dialogs or reloads. Hand-offs with
 * other screens go through static ThisApp fields, and a separate path copies the schedule into a
 * device calendar once the calendar permissions are granted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace ElteVex
{
	/// <summary>
	/// ConfigurationChanges lists Orientation and ScreenSize, so rotating the device does not
	/// recreate the activity. OnCreate does not run again, and the mode fields and the filled list
	/// stay as they are.
	/// </summary>
	[Android.App.ActivityAttribute (Label = "My Schedule", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation|Android.Content.PM.ConfigChanges.ScreenSize)]			
	public class CalendarViewController : Android.App.Activity
	{
		private string magnetic_heading = "";
		private string true_heading = "";
        /// <summary>
        /// Upper limit passed to GetRecommendations. Each tap on the "Show More Recommendations."
        /// row adds 25, so the second request asks for 50.
        /// </summary>
        private int g_recommendations_max = 25;
        private static double altitude = 0;
        /// <summary>
        /// -999 marks an unknown coordinate, and the checks in this class treat any value below
        /// -900 as unset. Because latitude and longitude are static, every instance shares them,
        /// which is why InitCalendarViewController resets them.
        /// </summary>
        private static double longitude = -999;
        private static double latitude = -999;
        private static double speed = 0;
        private static double course = 0;
        Android.Widget.ProgressBar uiv;
       
        /// <summary>
        /// Rows behind the ListView adapter. The display methods rebuild this list on worker
        /// threads and then call NotifyDataSetChanged on the UI thread. Lst_ItemClick and the
        /// GetLinkData methods read it by row position, so row order must match what is on screen.
        /// </summary>
        List<TableItem> tableItems;

        const int CALC_BUTTON_INDEX = 1;

        protected bool g_nearby_mode;
        protected int g_show_autoinc;
        protected bool g_cancelled_show_mode;
        /// <summary>
        /// mins is the look-ahead window and walktime the walking limit, both in minutes, and both
        /// are sent to GetNearbyShows. They start at 20 and 5 and grow by 20 and 5 with the Time+
        /// and Dist+ items; for example, two Dist+ taps give 15.
        /// </summary>
        protected double mins;
        protected double walktime;
        /// <summary>
        /// Set by SyncToCalendar before it asks for calendar permissions, and read by
        /// OnRequestPermissionsResult. The next OnResume clears it and returns at once, so the
        /// resume that follows the permission prompt does not reload the list.
        /// </summary>
        protected bool trying_to_sync;
        public bool g_include_finished_shows;
        /// <summary>
        /// The advert check in OnResume runs until already_shown is true, so at most once per
        /// activity instance. already_displayed is set after a successful load; later resumes then
        /// reload only in the cases tested in OnResume.
        /// </summary>
        bool already_shown;
        bool already_displayed;
        private Android.Widget.TextView lblTotals;
        private Android.Widget.TextView lblRecalc;
        private Android.Widget.Button Recal;
        private Android.Widget.ListView viewCal;
        TableSource adp;
        /// <summary>
        /// Start time and location supplied through the extras. A default DateTime has year 1,
        /// fails the year test in DisplayNearbyShows and leaves the current time in use.
        /// Coordinates of -999 leave the device location in place.
        /// </summary>
        DateTime g_default_dte;
        double g_default_lat;
        double g_default_lon;
        bool g_recommendation_mode;
        string g_recommendation_keywords;
        string g_recommendation_moredetails;
        bool g_recommendation_use_wishlist;
        /// <summary>
        /// Perf-autoinc mode anchors a nearby search at the end of one performance.
        /// SetPerfAutoincAfterMode copies the two ids below into place; both are -1 when the mode
        /// has nothing to search after.
        /// </summary>
        bool g_use_nearby_perf_autoinc;
        int g_this_show_autoinc;
        int g_this_perf_autoinc;
        Android.Widget.Button cmdRemoveAll;
        /// <summary>
        /// Extra first line for lblTotals in nearby mode. It is set once a search is anchored at a
        /// given time and is kept for later refreshes of the label.
        /// </summary>
        string g_nearby_addl_text;
        /// <summary>
        /// Limit given to RestrictToChars for each recommendation's description in
        /// DisplayRecommendations.
        /// </summary>
        const int MAX_CHARACTERS_FOR_RECOMMENDATION_DISPLAY = 100;
        /// <summary>
        /// Copies the mode parameters into fields and resets the search window, location and flags.
        /// The defaults match a plain schedule view, where a default DateTime and -999 coordinates
        /// mean "not given". SetPerfAutoincAfterMode is called last because it reads
        /// g_use_nearby_perf_autoinc, which is set here.
        /// </summary>
        protected void InitCalendarViewController(bool nearby_mode = false, int show_autoinc = -1, bool cancelled_show_mode = false, DateTime default_dte = new DateTime(), double default_lat = -999,
            double default_lon = -999, bool recommendation_mode = false, string recommendation_keywords = "",
             string recommendation_moredetails = "",bool recommendation_use_wishlist = false,
             bool use_nearby_perf_autoinc=false)
        {
            this.g_nearby_mode = nearby_mode;
			this.g_show_autoinc = show_autoinc;
			this.g_cancelled_show_mode = cancelled_show_mode;

            mins = 20;
            walktime = 5;
            already_shown = false;
            uiv = null;
            this.g_include_finished_shows = false;
            // latitude and longitude are static, so without this reset a previous instance's
            // search location would carry over into this one.
            longitude = -999;
            latitude = -999;

            g_default_dte = default_dte;
            g_default_lat = default_lat;
            g_default_lon = default_lon;
            g_recommendation_mode = recommendation_mode;
            g_recommendation_keywords = recommendation_keywords;
            g_recommendation_moredetails = recommendation_moredetails;
            g_recommendation_use_wishlist = recommendation_use_wishlist;
            g_use_nearby_perf_autoinc = use_nearby_perf_autoinc;
            g_nearby_addl_text = "";

            trying_to_sync = false;
            SetPerfAutoincAfterMode();
        }
        /// <summary>
        /// Consumes the one-shot hand-off that another screen leaves in ThisApp. The ids are copied
        /// into this instance only when the mode is on and both are positive; the ThisApp values
        /// are then set to -1, so OnResume here or in another instance does not act on the same
        /// request again. In every other case both local ids become -1, which disables the anchored
        /// branch of DisplayNearbyShows because that branch needs both above 0.
        /// </summary>
        protected void SetPerfAutoincAfterMode()
        {
            if ((g_use_nearby_perf_autoinc) && (ThisApp.show_autoinc_to_search_after > 0) &&
                (ThisApp.perf_autoinc_to_search_after > 0))
            {
                g_this_show_autoinc = ThisApp.show_autoinc_to_search_after;
                g_this_perf_autoinc = ThisApp.perf_autoinc_to_search_after;

                ThisApp.show_autoinc_to_search_after = -1;
                ThisApp.perf_autoinc_to_search_after = -1;
            }
            else
            {
                g_this_perf_autoinc = -1;
                g_this_show_autoinc = -1;
            }
        }
        /// <summary>
        /// Reads the "cal" extra by position: 0 nearby flag, 1 show id ("" becomes -1), 2 cancelled
        /// flag, 3 start date, 4 and 5 latitude and longitude, 6 recommendation flag, 7 keywords, 8
        /// more details, 9 use-wishlist flag, 10 perf-autoinc flag. Flags are true only for exactly
        /// "Y", and trailing entries may be absent and keep their defaults. With fewer than three
        /// entries the method returns before SetContentView, so no layout is set.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            DateTime default_dte = new DateTime();
            double default_lat = -999;
            double default_lon = -999;
            bool recommendation_mode = false;
            string recommendation_keywords = "";
            string recommendation_moredetails = "";
            bool recommendation_use_wishlist = false;

            bool nearby_perf_autoinc_mode = false;

            // A missing list is replaced by an empty one, which then takes the fewer-than-three
            // return.
            var cal_details = Intent.Extras.GetStringArrayList("cal")??new string[] { };
            if (cal_details.Count < 3)
            {
                return;
            }
            else
            {
                Common util = new Common();
                if (cal_details.Count >= 4)
                {
					if (cal_details[3] != "")
					{
						// The date is parsed with the culture from Common.GetCulture, so the
						// sending screen has to format it the same way.
						default_dte = cal_details[3] == "" ? new DateTime() : System.Convert.ToDateTime(cal_details[3], util.GetCulture());
					}
					else
					{
						default_dte = new DateTime();
					}
                }
                if (cal_details.Count >= 5)
                {
                    default_lat = cal_details[4] == "" ? -999 : System.Convert.ToDouble(cal_details[4]);
                }
				if (cal_details.Count >= 6)
				{
					default_lon = cal_details[5] == "" ? -999 : System.Convert.ToDouble(cal_details[5]);
				}
				if (cal_details.Count >= 7)
				{
					recommendation_mode = cal_details[6] == "Y" ? true : false;
				}
				if (cal_details.Count >= 8)
				{
					recommendation_keywords = cal_details[7];
				}
				if (cal_details.Count >= 9)
				{
					recommendation_moredetails = cal_details[8];
				}
				if (cal_details.Count >= 10)
				{
					recommendation_use_wishlist = cal_details[9] == "Y" ? true : false;
				}
				if (cal_details.Count >= 11)
				{
					nearby_perf_autoinc_mode = cal_details[10] == "Y" ? true : false;
				}
                InitCalendarViewController(cal_details[0] == "Y", cal_details[1] == "" ? -1 : System.Convert.ToInt32(cal_details[1]),
                    cal_details[2] == "Y", default_dte, default_lat, default_lon, recommendation_mode, recommendation_keywords, recommendation_moredetails,
                    recommendation_use_wishlist,nearby_perf_autoinc_mode);
            }

            // The views below can only be found after the layout has been set.
            SetContentView(Resource.Layout.CalendarView);

            // Create your application here
            lblTotals = this.FindViewById<Android.Widget.TextView>(Resource.Id.lblTotals);
			lblRecalc = this.FindViewById<Android.Widget.TextView>(Resource.Id.lblRecalc);
			Recal = this.FindViewById<Android.Widget.Button>(Resource.Id.btnRecalc);
            cmdRemoveAll = this.FindViewById<Android.Widget.Button>(Resource.Id.btnRemoveAll);
            lblTotals.Text = " ";
			// Semi-transparent yellow (alpha 192) for the recalculate and overlap warnings shown
			// by DisplayTable. The label starts hidden.
			lblRecalc.SetBackgroundColor(Android.Graphics.Color.Argb(192, 255, 255, 0));
			lblRecalc.Visibility = Android.Views.ViewStates.Gone;
			Recal.Click += Recal_Click;
            cmdRemoveAll.Visibility = Android.Views.ViewStates.Gone;
            cmdRemoveAll.Click += cmdRemoveAll_Click;

            viewCal = this.FindViewById<Android.Widget.ListView>(Resource.Id.viewCal);
			uiv = this.FindViewById<Android.Widget.ProgressBar>(Resource.Id.loadingSpinCal);

			// The spinner stays visible until the load started by OnResume finishes. Recal stays
			// hidden until a schedule load makes it visible.
			Recal.Visibility = Android.Views.ViewStates.Gone;
			uiv.Visibility = Android.Views.ViewStates.Visible;

            tableItems = new List<TableItem>();
            // The display methods change tableItems in place and then call NotifyDataSetChanged on
            // adp.
            adp = new TableSource(this, tableItems);
            viewCal.Adapter = adp;

            viewCal.ItemClick += Lst_ItemClick;


			Android.Widget.Toolbar myToolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
			SetActionBar(myToolbar);

			// Title precedence is cancelled, then a positive show id, then nearby or perf-autoinc
			// unless recommendation mode is also on, then recommendations, then the schedule.
			// OnResume picks its loader in a similar order, but there nearby wins over
			// recommendations.
			if (g_cancelled_show_mode)
			{
				this.Title = "Cancelled";
			}
			else if (g_show_autoinc > 0)
			{
				this.Title = "Performances";
			}
			else if ((g_nearby_mode||g_use_nearby_perf_autoinc) && !g_recommendation_mode)
			{
				this.Title = "Nearby Shows";
			}
			else if (g_recommendation_mode)
			{
				this.Title = "List Recommendations";
			} else
			{
				this.Title = "Schedule";
        }
			ActionBar.Title = this.Title;
			ActionBar.SetDisplayHomeAsUpEnabled(true);
			myToolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            // Asks Android to rebuild the options menu so OnCreateOptionsMenu sees the mode fields
            // just set.
            InvalidateOptionsMenu();
        }

		/// <summary>
		/// Buttons appear only outside cancelled, performance and recommendation modes. Nearby mode
		/// gets Dist+ (9997) and Time+ (9998); the schedule gets + (9999). OnOptionsItemSelected
		/// matches these ids.
		/// </summary>
		public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
		{
			if (!g_cancelled_show_mode && g_show_autoinc <= 0)
			{
				if (g_nearby_mode || g_use_nearby_perf_autoinc)
				{
					if (!g_recommendation_mode)
					{
						menu.Add(0, 9997, 0, "Dist+").SetShowAsAction(Android.Views.ShowAsAction.Always);
						menu.Add(0, 9998, 0, "Time+").SetShowAsAction(Android.Views.ShowAsAction.Always);
					}
				}
				else
				{
					if (!g_recommendation_mode)
					{
						menu.Add(0, 9999, 0, "+").SetShowAsAction(Android.Views.ShowAsAction.Always);
					}
				}
			}
			return base.OnCreateOptionsMenu(menu);
		}
		/// <summary>
		/// Home closes the screen. Dist+ and Time+ widen the search by 5 walking minutes or 20
		/// window minutes and rerun DisplayNearbyShows on a pool thread, hiding the spinner on
		/// success or failure. For example, one Time+ tap from the start gives a 40-minute window.
		/// </summary>
		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Finish();
					return true;
				case 9997:
					walktime += 5;
					uiv.Visibility = Android.Views.ViewStates.Visible;
					ThreadPool.QueueUserWorkItem(o =>
					{
						try
						{
							DisplayNearbyShows();
							RunOnUiThread(() =>
							{
								uiv.Visibility = Android.Views.ViewStates.Gone;
							});
						}
						catch (Exception e)
						{
							RunOnUiThread(() =>
							{
								Common utils = new Common();
								utils.ShowError(this);
								uiv.Visibility = Android.Views.ViewStates.Gone;
							});
						}
					});

					return true;
				case 9998:
					mins += 20;
					uiv.Visibility = Android.Views.ViewStates.Visible;
					ThreadPool.QueueUserWorkItem(o =>
					{
						try
						{
							DisplayNearbyShows();
							RunOnUiThread(() =>
							{
								uiv.Visibility = Android.Views.ViewStates.Gone;
							});
						}
						catch (Exception e)
						{
							RunOnUiThread(() =>
							{
								Common utils = new Common();
								utils.ShowError(this);
								uiv.Visibility = Android.Views.ViewStates.Gone;
							});
						}
					});
					return true;
				// Opens AddCalendarItemViewController with "-1" as its only addcal entry.
				// Lst_ItemClick fills the same slot with a row's LinkData2.
				case 9999:
					Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(AddCalendarItemViewController));
					var cc = new List<string>();
					cc.Add("-1");
					intent.PutStringArrayListExtra("addcal", cc);
					this.StartActivity(intent);
					return true;

			}
			return base.OnOptionsItemSelected(item);
		}
		/// <summary>
		/// Recal stays hidden while ReCalculate runs on a pool thread and is shown again whether
		/// the call succeeds or throws.
		/// </summary>
		void Recal_Click(object sender, EventArgs e)
		{
			Recal.Visibility = Android.Views.ViewStates.Gone;
			Common utils = new Common();
			uiv.Visibility = Android.Views.ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    ReCalculate();
                    RunOnUiThread(() =>
                    {
                        Recal.Visibility = Android.Views.ViewStates.Visible;
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
                catch (Exception e2)
                {
                    RunOnUiThread(() =>
                    {
                        Recal.Visibility = Android.Views.ViewStates.Visible;
                        utils.ShowError(this);
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
            });
		}
		/// <summary>
		/// Decides on each resume whether to reload. In order: a resume right after the permission
		/// prompt does nothing, a request to return to the main menu finishes, and a pending
		/// performance search opens a nearby screen. Otherwise the work moves to a pool thread,
		/// which may show an advert first and then runs the loader for the current mode.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
            if (trying_to_sync)
            {
                trying_to_sync = false;
                return;
            }
            if (ThisApp.return_to_main_menu)
            {
                Finish();
                return;
            }

            // A performance search was requested elsewhere and this is not a nearby screen. A new
            // instance is opened with index 10 set to "Y", so its SetPerfAutoincAfterMode takes
            // the ids from ThisApp; this instance stays below it and does not load.
            if ((ThisApp.perf_autoinc_to_search_after>0)&&(!g_nearby_mode))
            {
                Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(CalendarViewController));
                List<string> cal_details = new List<string> { "N", "-1","N","","", "", "N", "", "", "N", "Y" };
                intent.PutStringArrayListExtra("cal", cal_details);
                this.StartActivity(intent);
                return;
            }


			// Recal's visibility is saved so each finishing path can restore it.
			var orig_recal_vis = Recal.Visibility;
			Common utils = new Common();
			uiv.Visibility = Android.Views.ViewStates.Visible;
			Recal.Visibility = Android.Views.ViewStates.Gone;

			// Screen size is read here on the UI thread and passed to the advert check on the
			// worker thread.
			Android.Util.DisplayMetrics metrics = this.Resources.DisplayMetrics;
			double screen_width = metrics.WidthPixels;
			double screen_height = metrics.HeightPixels;


            ThreadPool.QueueUserWorkItem(o =>
            {

                // The advert check runs until already_shown is set. When PossibleShowAdvert
                // returns true, this resume loads nothing and the list is filled on the next
                // resume. An exception also sets already_shown, so a failing check is not
                // repeated.
                if (!already_shown)
                {
                    try
                    {
                        if (utils.PossibleShowAdvert(this, "SCHEDULE", screen_width, screen_height))
                        {
                            already_shown = true;
                            RunOnUiThread(() =>
                            {
                                Recal.Visibility = orig_recal_vis;
                                uiv.Visibility = Android.Views.ViewStates.Gone;
                            });
                            return;
                        }
                    }
                    catch (Exception e2)
                    {
                        RunOnUiThread(() =>
                        {
                            Recal.Visibility = orig_recal_vis;
                            utils.ShowError(this);
                            uiv.Visibility = Android.Views.ViewStates.Gone;
                        });
                        already_shown = true;
                        return;
                    }
                }
                already_shown = true;
                // After the first load, a resume reloads only in schedule mode when
                // ThisApp.changed_from_show is true, or in nearby mode when a performance search
                // is pending. For example, returning to the schedule after editing a show reloads
                // it, but returning to a performance list does not.
                if (already_displayed)
                {
                    if ((!ThisApp.changed_from_show) || (g_cancelled_show_mode) ||
                        g_show_autoinc > 0 || g_nearby_mode ||
                        g_use_nearby_perf_autoinc ||
                        g_recommendation_mode)
                    {
                        if ((ThisApp.perf_autoinc_to_search_after <= 0) || (!g_nearby_mode))
                        {
                            RunOnUiThread(() =>
                            {
                                Recal.Visibility = orig_recal_vis;
                                uiv.Visibility = Android.Views.ViewStates.Gone;
                            });
                            return;
                        }
                    }
                }
                // Only the schedule view consumes the change flag, and only after deciding to
                // reload. The next resume therefore skips the reload unless another change sets
                // the flag again.
                if ((!g_cancelled_show_mode) && (g_show_autoinc <= 0) && (!g_nearby_mode) && (!g_use_nearby_perf_autoinc) && (!g_recommendation_mode))
                {
                    ThisApp.changed_from_show = false;
                }
                // A nearby screen with a pending performance search switches itself to
                // perf-autoinc mode and takes the ids, instead of opening another screen as the
                // non-nearby path does.
                if (ThisApp.perf_autoinc_to_search_after > 0 && g_nearby_mode)
                {
                    this.g_use_nearby_perf_autoinc = true;
                    SetPerfAutoincAfterMode();
                }
                try
                {
                    if (this.g_cancelled_show_mode)
                    {
                        DisplayCancelledShows();
                    }
                    else if (this.g_show_autoinc > 0)
                    {
                        DisplayPerformancesForShow();
                    }
                    else if (this.g_nearby_mode || this.g_use_nearby_perf_autoinc)
                    {
                        DisplayNearbyShows();
                        RunOnUiThread(() =>
                        {
                            Recal.Visibility = orig_recal_vis;
                            already_displayed = true;
                            uiv.Visibility = Android.Views.ViewStates.Gone;
                        });
                    }
                    else if (g_recommendation_mode)
                    {
                        DisplayRecommendations();
                    }
                    else
                    {
                        DisplayTable();
                        // After a schedule load, Recal is shown even if it was hidden before.
                        orig_recal_vis = Android.Views.ViewStates.Visible;
                    }
                    RunOnUiThread(() =>
                    {
                        Recal.Visibility = orig_recal_vis;
                        already_displayed = true;
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                    
                }
                catch(Exception e)
                {
                    RunOnUiThread(() =>
                    {
                        Recal.Visibility = orig_recal_vis;
                        utils.ShowError(this);
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
            });

            
		}
		/// <summary>
		/// Runs on a pool thread from cmdRemoveAll_Click. For each cancelled performance it takes
		/// the item off the calendar and records the cancellation, and removes the show from the
		/// wishlist only when the show itself is cancelled or deleted. It then removes wishlist
		/// shows that had no cancelled performance. Finally DisplayCancelledShows reads both lists
		/// again, so the screen shows what the server still reports.
		/// </summary>
		protected void RemoveAll()
		{
            FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
            var wishlist_remove = fs.GetCancelledWishlist(ThisApp.token);
            var perf_remove = fs.GetCancelledPerformances(ThisApp.token);
            // GetUpperBound(0) is -1 for an empty array, so this branch means both lists are
            // empty. Only the label changes; the list is not rebuilt.
            if (wishlist_remove.GetUpperBound(0) < 0 && perf_remove.GetUpperBound(0) < 0)
            {
                RunOnUiThread(() =>
                {
                    lblTotals.Text = "All Cancelled Shows have now been removed.";
                });
                return;
            }
            // removals from show autoinc
            if (perf_remove.GetUpperBound(0) >= 0)
            {
                foreach (var one_perf in perf_remove)
                {
                    if (one_perf.show_status.ToUpper() == "CANCELLED" || one_perf.show_status.ToUpper() == "DELETED")
                    {
                        fs.RemoveShowFromWishlist(ThisApp.token, one_perf.show_autoinc.ToString());
                    }
                    fs.FullyRemoveShowFromCalendar(ThisApp.token, one_perf.autoinc.ToString(), one_perf.show_autoinc.ToString());
                    fs.StoreCancellation(ThisApp.token, one_perf.performance_autoinc.ToString(), one_perf.show_autoinc.ToString(), "");
                }
            }
            if (wishlist_remove.GetUpperBound(0) >= 0)
            {
                int n = 0;
                foreach (var one_show in wishlist_remove)
                {
                    bool found = false;
                    // A wishlist show that also has a cancelled performance was handled in the
                    // loop above and is skipped here. This holds even when that loop left the show
                    // on the wishlist because its own status was not cancelled or deleted.
                    foreach (var one_perf in perf_remove)
                    {
                        if (one_perf.show_autoinc == one_show.autoinc)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        n++;
                        fs.RemoveShowFromWishlist(ThisApp.token, one_show.autoinc.ToString());
                    }
                }
            }

            DisplayCancelledShows();
            RunOnUiThread(() =>
            {
                uiv.Visibility = Android.Views.ViewStates.Gone;
            });
        }
        /// <summary>
        /// The removals run on a pool thread, and the spinner is hidden on success or failure.
        /// </summary>
        void cmdRemoveAll_Click(object sender, System.EventArgs e)
        {
            Common utils = new Common();
            uiv.Visibility = Android.Views.ViewStates.Visible;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    RemoveAll();
                    RunOnUiThread(() =>
                    {
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
                catch (Exception e2)
                {
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
            }
            );
        }
        /// <summary>
        /// Same as the Dist+ menu item: 5 more walking minutes, then a fresh nearby search on a
        /// pool thread.
        /// </summary>
        void CmdDistance_TouchUpInside(object sender, System.EventArgs e)
		{
			walktime += 5;
			Common utils = new Common();
			uiv.Visibility = Android.Views.ViewStates.Visible;
			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					DisplayNearbyShows();
					RunOnUiThread(() =>
					{
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
				catch (Exception e2)
				{
					RunOnUiThread(() =>
					{
						utils.ShowError(this);
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
			}
			);
		}
		/// <summary>
		/// Same as the Time+ menu item: 20 more window minutes, then a fresh nearby search on a
		/// pool thread.
		/// </summary>
		void CmdTime_TouchUpInside(object sender, System.EventArgs e)
		{
			mins += 20;
			Common utils = new Common();
			uiv.Visibility = Android.Views.ViewStates.Visible;
			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					DisplayNearbyShows();
					RunOnUiThread(() =>
					{
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
				catch (Exception e2)
				{
					RunOnUiThread(() =>
					{
						utils.ShowError(this);
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
			}
			);
		}
        /// <summary>
        /// Called from a pool thread. A user number of 0 or less means the server rejected the
        /// token, so the logged-off handling runs on the UI thread and nothing is recalculated.
        /// Otherwise the server schedules items between the user's from and to dates, and the
        /// schedule is redrawn.
        /// </summary>
        protected void ReCalculate()
        {
            FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
		    FringeSVC.DBUser dbu = new FringeSVC.DBUser();
			fs.GetUserDetailsFromDB(ThisApp.token, ref dbu);
			if (dbu.usernumber <= 0)
			{
				Common util = new Common();
				RunOnUiThread(() =>
				{
					util.HandleLoggedOffByServer(this, null);
				});
				return;
			}
			fs.CalculateScheduledItems(ThisApp.token, dbu.from, dbu.to, true);
            DisplayTable();
        }
        void cmdAdd_TouchUpInside(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Lists cancelled performances first, then wishlist shows that have no cancelled
		/// performance, and reveals the Remove All button. Each row keeps the show id in LinkData,
		/// so a tap opens the show screen.
		/// </summary>
		protected void DisplayCancelledShows()
    {
			tableItems.Clear();
			RunOnUiThread(() =>
			{
				lblRecalc.Visibility = Android.Views.ViewStates.Gone;
				cmdRemoveAll.Visibility = Android.Views.ViewStates.Visible;
				lblTotals.Text = "Shows or Performances that you have scheduled or included on your Wishlist have been cancelled. If you have already booked tickets, you will be able to obtain refunds from the Fringe box-office.\n\nThe shows appear below for information, click \"Remove All\" to remove them.";
			});
            FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
			var wishlist_remove = fs.GetCancelledWishlist(ThisApp.token);
			var perf_remove = fs.GetCancelledPerformances(ThisApp.token);
			if (wishlist_remove.GetUpperBound(0) < 0 && perf_remove.GetUpperBound(0) < 0)
			{
				RunOnUiThread(() =>
				{
					lblTotals.Text = "All Cancelled Shows have now been removed.";
					adp.NotifyDataSetChanged();
					viewCal.SetSelection(0);
				});
				return;
			}
			// display cancelled shows (i.e. perfs)
			if (perf_remove.GetUpperBound(0) >= 0)
			{
				foreach (var one_perf in perf_remove)
				{
					TableItem ti = new TableItem();
					ti.Heading = one_perf.free_text;
					// The day part comes from the start moved back 6 hours and the time part from
					// the real start. A start at 01:30 is therefore labelled with the previous day
					// and "to 01:30".
					ti.SubHeading = one_perf.date_from.AddHours(-6).ToString("dd/MM") + " to " + one_perf.date_from.ToString("HH:mm");
                    ti.status = one_perf.show_status.ToUpper();
                    ti.LinkData = one_perf.show_autoinc;
					ti.LinkData2 = "";
					ti.LinkData3 = one_perf.performance_autoinc;
					tableItems.Add(ti);
				}
			}
			// display wishlist shows
			if (wishlist_remove.GetUpperBound(0)>=0)
			{
				int n = 0;
				foreach (var one_show in wishlist_remove)
				{
					bool found = false;
					foreach (var one_perf in perf_remove)
					{
						if (one_perf.show_autoinc == one_show.autoinc)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						n++;
						TableItem ti = new TableItem();
						ti.Heading = one_show.title;
						ti.SubHeading = "On Wishlist";
						ti.status = "WISHLIST";
						ti.LinkData = one_show.autoinc;
						ti.LinkData2 = "";
						ti.LinkData3 = "";
                        tableItems.Add(ti);
					}
				}
			}

            RunOnUiThread(() =>
            {
                adp.NotifyDataSetChanged();
                viewCal.SetSelection(0);
            });
        }
		/// <summary>
		/// Fills the list with shows reachable from a location. The start time is now, the given
		/// default time, or the end of an anchor performance. The location comes from the device,
		/// then the overrides, then g_default_lat and g_default_lon, each later source replacing
		/// the earlier one. Shows are grouped under venue headers, and shows starting before the
		/// walk there could be finished are dropped.
		/// </summary>
		public void DisplayNearbyShows(double override_lat = -999, double override_lon = -999)
		{
			bool from_performance_data = false;
			RunOnUiThread(() =>
			{
				lblRecalc.Visibility = Android.Views.ViewStates.Gone;
			});
			int noitems = 0;
			Common utils = new Common();
			DateTime dte = DateTime.Now;
            // Only a default time in the festival year hard-coded in this method replaces now. A
            // default DateTime has year 1 and keeps the current time.
            if (g_default_dte.Year == 2020)
            {
                dte = g_default_dte;
				from_performance_data = true;
			}
            FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
            // Anchored search: the show's performances are fetched for the whole year, and the one
            // with the matching id supplies the end time, while the location comes from ThisApp.
            // g_nearby_mode is set so later resumes treat this screen as a nearby screen.
            if ((g_use_nearby_perf_autoinc) && g_this_perf_autoinc > 0 && (g_this_show_autoinc > 0))
            {
                // do nearby shows rest of perf
                g_nearby_mode = true;
                DateTime end_fromperf = new DateTime();

                var fromperf = fs.GetPerformancesForShow(ThisApp.token, g_this_show_autoinc.ToString(), new DateTime(2020, 1, 1),
                       new DateTime(2020, 12, 31), false, -999, -999);
                foreach (var pfp in fromperf)
                {
                    if (pfp.performance_autoinc == g_this_perf_autoinc)
                    {
                        end_fromperf = System.Convert.ToDateTime(pfp.end, utils.GetCulture());
						g_default_lat = ThisApp.lat_to_search_after;
						g_default_lon = ThisApp.lon_to_search_after;
					}
                }
                // end_fromperf keeps year 1 when no performance matched; the year test catches
                // this and turns it into an error row.
                if (end_fromperf.Year > 2000)
				{
                    FringeSVC.DBUser qdbu = new FringeSVC.DBUser();
					fs.GetUserDetailsFromDB(ThisApp.token, ref qdbu);
					// When min_sleep is positive, the start moves on by min_gap minutes. For
					// example, an end of 21:00 with min_gap 15 searches from 21:15.
					if (qdbu.min_sleep > 0)
					{
						end_fromperf = end_fromperf.AddMinutes(qdbu.min_gap);
					}
                    g_default_dte = end_fromperf;
                    dte = end_fromperf;
                    from_performance_data = true;
				} else
				{
					TableItem ti = new TableItem("Error, cannot find shows near performance", "INFO");
					ti.SubHeading = "";
					tableItems.Add(ti);
					RunOnUiThread(() =>
					{
						lblTotals.Text = "";
					adp.NotifyDataSetChanged();
					viewCal.SetSelection(0);
				});
					return;
				}
            }
            // Outside August of the festival year, an info row is shown instead of running a
            // search.
            if (dte.Month != 8 || dte.Year != 2020)
			{
				tableItems.Clear();
				TableItem ti = new TableItem("Nearby Shows not available", "INFO");
				ti.SubHeading = "This option is only available during the Fringe.";
				tableItems.Add(ti);
				RunOnUiThread(() =>
				{
					lblTotals.Text = "";
					adp.NotifyDataSetChanged();
					viewCal.SetSelection(0);
				});
				return;
			}
            if (from_performance_data)
			{
                // The prefix names the anchor time and stays in g_nearby_addl_text for later
                // refreshes of the label.
                g_nearby_addl_text = "Shows near selected location after " + dte.ToString("dd/MM/yyyy HH:mm") + "\n";
            }



			// The initial value contains no "~", so it can never equal a postcode~venue key, and
			// the first listed show always starts a venue header.
			string last_venue = "sfrjsoiejf";
			// This local speed hides the static field. Guests keep 3, signed-in users get the
			// speed from their profile, and the value feeds CalculateEdinburghTimeToWalkMins.
			double speed = 3;

			if (ThisApp.token != "")
			{
				FringeSVC.DBUser dbu = new FringeSVC.DBUser();
				fs.GetUserDetailsFromDB(ThisApp.token, ref dbu);
				speed = dbu.speed;
			}

			// Precedence is device location, then overrides, then the defaults from the extras or
			// anchor, so a set g_default_lat and g_default_lon win even over a location typed by
			// the user. Values of -900 or below never replace an earlier choice.
			latitude = ThisApp.loc_latitude;
			longitude = ThisApp.loc_longitude;
			if (override_lat > -900 && override_lon > -900)
			{
				latitude = override_lat;
				longitude = override_lon;
			}
			if (g_default_lat >-900 && g_default_lon>-900)
			{
				latitude = g_default_lat;
				longitude = g_default_lon;
			}
            string token_used = ThisApp.token;
            double latitude_used = latitude;
            double longitude_used = longitude;
            if (token_used=="") token_used = "YOUR_GUEST_TOKEN";
            // Guests search with the guest token. The final argument tells the service whether a
            // user is signed in.
            var res = fs.GetNearbyShows(token_used, latitude_used, longitude_used, dte, mins, walktime,ThisApp.token != "");

            // get "next scheduled show"
            string show_autoinc_for_next = "";
            string perf_autoinc_for_next = "";
            string status_for_next = "";
            string venue_for_next = "";
            DateTime next_time = new DateTime();
            DateTime earliest_allowed = dte;
            // Fills the ref values with the user's next scheduled show at or after the search
            // start. status_for_next stays empty when there is none.
            fs.GetNextScheduledDateFlex(ThisApp.token, ref show_autoinc_for_next,
                ref perf_autoinc_for_next, ref next_time, ref status_for_next, ref venue_for_next, earliest_allowed);

			tableItems.Clear();
            // show info about next shows
            if (status_for_next!="")
			{
                // The next show is listed only if it starts less than 3 hours after the search
                // start. With a start of 19:00, a show at 21:30 is listed and one at 22:30 is not.
                if ((next_time - earliest_allowed).TotalHours < 3 )
                {
                    TableItem ti = new TableItem();
                    ti.Heading = "Next Scheduled Show at " + next_time.ToString("HH:mm");
                    string confirmed_provisional = status_for_next == "P" ? "Provisional" : "Confirmed";
                    ti.SubHeading = confirmed_provisional + " - " + venue_for_next;
                    ti.status = "INFOSHOW";
                    ti.LinkData = show_autoinc_for_next;
                    ti.LinkData2 = "";
                    ti.LinkData3 = perf_autoinc_for_next;
                    tableItems.Add(ti);
                }
            }
            foreach (var one_show in res)
            {
                // Shows that start before the user could walk there are dropped. A show starting
                // in 8 minutes but 12 minutes' walk away is skipped; one starting in 15 minutes is
                // kept.
                var delta_from_default = one_show.date_from - earliest_allowed;
                double walk_mins = CalculateEdinburghTimeToWalkMins(latitude_used, longitude_used, one_show.lat, one_show.lon, speed);
				if (delta_from_default.TotalMinutes < walk_mins) continue;
                noitems++;
                // test if show at venue_header
                if (last_venue != one_show.postcode + "~" + one_show.venue_name)
                {
                    // A header is added whenever the postcode~venue key differs from the previous
                    // show's. Shows at one venue therefore sit together only when the service
                    // returns them next to each other.
                    TableItem ti = new TableItem();
                    ti.Heading = one_show.postcode + " - " + one_show.venue_name;
                    ti.SubHeading = walk_mins.ToString("###########0")+" mins away";
                    ti.LinkData = one_show.postcode;
                    ti.LinkData3 = one_show.show_autoinc;
                    ti.status = "VENUEHEADER";
                    tableItems.Add(ti);
                    last_venue = one_show.postcode + "~" + one_show.venue_name;
                }
                var show_time = new TableItem();
				var show_length = one_show.date_to - one_show.date_from;
				show_time.Heading = "     " + one_show.free_text;
                show_time.SubHeading = "     " + one_show.date_from.ToString("HH:mm") + " (in "+
                    delta_from_default.TotalMinutes.ToString("########0") + " mins) to " + one_show.date_to.ToString("HH:mm")
					+ " ("
					+ show_length.TotalMinutes.ToString("########0")
					+ " minutes long)";
                // A non-empty status is shown in upper case in place of the wishlist marker, and
                // the leading spaces are trimmed when either prefix is added.
                if (one_show.status != "")
                {
                    show_time.SubHeading = one_show.status.ToUpper() + " --- " + show_time.SubHeading.Trim();
                } else if (one_show.nearby_on_wishlist != "")
                {
                    show_time.SubHeading = "(ON WISHLIST) --- " + show_time.SubHeading.Trim();
                }
                show_time.LinkData = one_show.show_autoinc;
				show_time.LinkData2 = "";
				show_time.LinkData3 = one_show.performance_autoinc;
				show_time.status = "NEARBY";
                show_time.dte = one_show.date_from;
				tableItems.Add(show_time);
            }
            
			// The fallback row appears when no show rows were added; a list holding only the
			// next-show row counts as empty. Without a location the row is NOLOCATION, which opens
			// the location prompt when tapped.
			if (tableItems.Count == 0 || (tableItems.Count == 1 && status_for_next!=""))
			{
                TableItem ti = new TableItem();
                if (longitude < -900 || latitude < -900)
                {
                    ti.Heading = "Cannot Detect Location";
                    ti.SubHeading = "Click to enter Venue Number or Postcode";
					ti.status = "NOLOCATION";
                } else
                {
                    ti.Heading = "No Shows Found";
                    ti.SubHeading = "";
                    ti.status = "INFO";
                }
				ti.LinkData = "";
				tableItems.Add(ti);
			}
			

			RunOnUiThread(() =>
			{
				// For example, 3 matches with mins 40 and walktime 10 read "3 shows in next 40
				// mins within 10 mins walk", after any anchor prefix.
				lblTotals.Text = g_nearby_addl_text+noitems.ToString() + " shows in next " + mins.ToString("##########0") + " mins within " + walktime.ToString("##########0") + " mins walk";
				adp.NotifyDataSetChanged();
				viewCal.SetSelection(0);
			});
		}
        /// <summary>
        /// Lists every performance of g_show_autoinc. Guests get a fixed range in the festival
        /// month. Signed-in users get their own from and to dates, and are sent to the logged-off
        /// handling when the server rejects the token.
        /// </summary>
        protected void DisplayPerformancesForShow()
        {
			RunOnUiThread(() =>
			{
				lblRecalc.Visibility = Android.Views.ViewStates.Gone;
			});
            FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();

			DateTime dtefrom = new DateTime(2020, 8, 1);
            DateTime dteto = new DateTime(2020, 8, 31);
            // dteto becomes 06:00 on the last day of the guest range.
            dteto = dteto.AddHours(6);
            string token = ThisApp.token;
            tableItems.Clear();
            if (token == "")
            {
                token = "YOUR_GUEST_TOKEN";
            } else
            {
				FringeSVC.DBUser dbu = new FringeSVC.DBUser();
				fs.GetUserDetailsFromDB(ThisApp.token, ref dbu);
				if (dbu.usernumber <= 0)
				{
					Common util = new Common();
					RunOnUiThread(() =>
					{
						util.HandleLoggedOffByServer(this, null);
					});
					return;
				}
				dtefrom = dbu.from;
				dteto = dbu.to;
			}
			
			var res = fs.GetPerformancesForShow(token, g_show_autoinc.ToString(), dtefrom, dteto, false, -999, -999);
			string last_day = "";
            string time_note = "";
            Common utils = new Common();
            int noitems = 0;
			foreach (var one_show in res)
			{
				noitems++;
				var toadd = new TableItem();
				DateTime dte_start = System.Convert.ToDateTime(one_show.start, utils.GetCulture());
				DateTime dte_end = System.Convert.ToDateTime(one_show.end, utils.GetCulture());
				// Returns the date text for the row and updates time_note and last_day by
				// reference. A non-empty time_note adds an info row after the list.
				var new_date = utils.GetDDMMDisplayDate(dte_start, ref time_note, ref last_day);
				var len = dte_end - dte_start;
                double myp = 0;
                // The price is parsed with the invariant culture. Text that does not parse leaves
                // 0, which is shown as £0.00.
                try
                {
					myp = System.Convert.ToDouble(one_show.price, CultureInfo.InvariantCulture);
				}
				catch
				{

				}
				// Confirmed and ignored performances keep that status and show it as a prefix.
				// Every other status becomes PERFORMANCE with no prefix.
				if(one_show.status.ToUpper()=="CONFIRMED"||one_show.status.ToUpper()=="IGNORED")
				{
					toadd.status = one_show.status.ToUpper();
					toadd.SubHeading = one_show.status.ToUpper() + " - ";
				} else
				{
					toadd.status = "PERFORMANCE";
					toadd.SubHeading = "";
				}
                // The day name uses the start moved back 6 hours. The length is whole hours
                // followed by two-digit minutes, so 22:00 to 23:15 gives (1:15).
                toadd.Heading = (dte_start.AddHours(-6).ToString("ddd") + " " + new_date + " " + dte_start.ToString("HH:mm") + " to " + dte_end.ToString("HH:mm") + " ("
				               + Math.Floor(len.TotalHours).ToString("#######0") + ":" + len.Minutes.ToString("#######00") + ")").Trim();
				toadd.SubHeading = toadd.SubHeading + ("£" + myp.ToString("#######0.00")).Trim() + " " + one_show.title;
                toadd.LinkData = g_show_autoinc.ToString();
				toadd.LinkData2 = "";
				toadd.LinkData3 = one_show.autoinc.ToString();
				toadd.dte = dte_start;
				tableItems.Add(toadd);
			}
			if (tableItems.Count == 0)
			{
                TableItem ti = new TableItem();
                ti.Heading = "No Performances Found";
                // Signed-in users are told that other performances may lie outside their stay,
                // because only their own date range was searched.
                if (ThisApp.token == "")
                {
                    ti.SubHeading = "";
                } else
                {
                    ti.SubHeading = "There may be other performances outside your stay.";
                }
				ti.LinkData = "";
				ti.status = "INFO";
				tableItems.Add(ti);
			}
			if (time_note != "")
			{
				TableItem ti = new TableItem();
				ti.Heading = time_note;
				ti.SubHeading = last_day;
				ti.LinkData = "";
				ti.status = "INFO";
				tableItems.Add(ti);
			}
			

			RunOnUiThread(() =>
			{
				lblTotals.Text = noitems.ToString() + " performances";
				adp.NotifyDataSetChanged();
				viewCal.SetSelection(0);
			});
		}
	
		/// <summary>
		/// Builds the user's schedule: a sync row, day headers with continuation rows for multi-day
		/// non-show items, one row per item with its status and any overlap, and totals of count,
		/// discounts and cost. Finished items collapse into one row unless g_include_finished_shows
		/// is set.
		/// </summary>
		public void DisplayTable()
		{
			FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
			var items = fs.ReadCalendarFromDB(ThisApp.token, false);
			tableItems.Clear();
			FringeSVC.DBUser user = new FringeSVC.DBUser();
			fs.GetUserDetailsFromDB(ThisApp.token, ref user);
			// A user number of 0 or less means the server rejected the token, so the logged-off
			// handling runs on the UI thread and the method stops.
			if (user.usernumber <= 0)
			{
				Common util = new Common();
				RunOnUiThread(() =>
				{
					util.HandleLoggedOffByServer(this, null);
				});
				return;
			}

			RunOnUiThread(() =>
			{
				// Label order matters here. need_calculate decides visibility first;
				// CheckForOverlaps then reads that visibility to word its message, which replaces
				// the recalculate text when there is an overlap.
				if (user.need_calculate == "N")
				{
					lblRecalc.Visibility = Android.Views.ViewStates.Gone;
				}
				else
				{
					lblRecalc.Text = "Please Re-Calculate to take recent changes into account.";
					lblRecalc.Visibility = Android.Views.ViewStates.Visible;
				}
				if (user.last_calculated == "")
				{
					// A user who has never calculated sees "Calculate" instead of "Re-Calculate".
					lblRecalc.Text = lblRecalc.Text.Replace("Re-Calculate", "Calculate");
				}
				string overlap_message = CheckForOverlaps(ref items, user);
				if (overlap_message != "")
				{
					lblRecalc.Text = overlap_message;
					lblRecalc.Visibility = Android.Views.ViewStates.Visible;
				}
			});
			int noitems = 0;
			double tot_cost = 0;
			int tot_2for1 = 0;
			int tot_friends2for1 = 0;
			DateTime last_day = new DateTime(1900, 1, 1);
			double last_lat = -999;
			double last_lon = -999;
			TableItem toadd;
			string today_new = "";
			string today_note = "";
			bool already_displayed_cancelled = false;
            DateTime last_to_time;
            last_to_time = new DateTime();
            DateTime last_to_time_with_travel;
            last_to_time_with_travel = last_to_time.AddYears(100);
            // noitems is still 0 here, so the calendar sync row always heads the list.
            if (noitems == 0)
			{
				toadd = new TableItem();
				toadd.Heading = "Sync With Phone Calendar";
				toadd.SubHeading = "This will sync your current calendar with a \"SyvaTec\" Calendar on your phone Calendar app.";
				toadd.LinkData = "";
				toadd.status = "APPCALENDAR";
				tableItems.Add(toadd);
			}
            for (int n = 0; n <= items.GetUpperBound(0); n++)
			{
				double walk_mins = 0;
				// Items that have already ended are skipped and do not count in the totals. A
				// single FINISHEDSHOWS row marks them, and tapping it reloads the schedule with
				// them included.
				if (!g_include_finished_shows && items[n].date_to < System.DateTime.Now)
				{
					if (!already_displayed_cancelled)
					{
						toadd = new TableItem("Display Finished Shows", "FINISHEDSHOWS");
						tableItems.Add(toadd);
						already_displayed_cancelled = true;
					}
					continue;
				}
				// Entries with show id "-1" are listed but not counted. A 2-for-1 discount is
				// checked before a friends discount, so an item with both adds only to tot_2for1.
				if (items[n].show_autoinc != "-1")
				{
					noitems++;
					tot_cost += items[n].price;
					if (items[n].two_for_one_discount == "Y") tot_2for1++;
					else if (items[n].friends_discount == "Y") tot_friends2for1++;
				}
				// Days run from 06:00 to 06:00: the start is moved back 6 hours before taking the
				// date, so a 01:30 start is grouped under the previous day.
				DateTime today = items[n].date_from;
				today = today.AddHours(-6);
				var today_dt = today.Date;
				// On a new day, each day from the one after last_day up to this one is scanned for
				// items with a show id of 0 or less that start before that day and end on or after
				// it. Each such item gets a "(continued)" row under a plain date header, added
				// once per day. The initial last_day sentinel keeps tomorrow in year 1900, so the
				// first item skips the scan.
				if (today_dt != last_day)
				{
					today = last_day.Date;
					var tomorrow = today.AddDays(1);
					DateTime last_day_with_so_far = last_day;
					if (tomorrow.Year > 1900)
					{
						while (tomorrow <= today_dt)
						{
							bool found = false;
							foreach (var one_day in items)
							{
								// The break relies on items being sorted by start time.
								if (one_day.date_from > today_dt) break;
								if (System.Convert.ToInt32(one_day.show_autoinc) <= 0)
								{
									today = one_day.date_from;
									today = today.AddHours(-6);
									if (today.Date < tomorrow)
									{
										today = one_day.date_to;
										today = today.AddHours(-6);
										if (today.Date >= tomorrow)
										{
											if (!found)
											{
												toadd = new TableItem();
												toadd.Heading = tomorrow.ToString("ddd dd/MM");
												toadd.SubHeading = "";
												toadd.LinkData = tomorrow.ToString("yyyyMMdd");
												toadd.status = "DATEHEADER";
												tableItems.Add(toadd);
												last_day_with_so_far = tomorrow;
												found = true;
											}
											toadd = new TableItem();
											toadd.Heading = one_day.free_text;
											toadd.SubHeading = "(continued)";
											toadd.LinkData = one_day.show_autoinc;
											toadd.LinkData2 = one_day.autoinc;
											tableItems.Add(toadd);
										}
									}
								}
							}
							tomorrow = tomorrow.AddDays(1);
						}
					}
					// A header with the plan text is added unless the continuation scan already
					// put a header on this day. Tapping a DATEHEADER opens the map screen for its
					// yyyyMMdd LinkData.
					if (last_day_with_so_far < today_dt)
					{
						toadd = new TableItem();
						toadd.Heading = today_dt.ToString("ddd dd/MM") + "       Google Maps Plan";
						toadd.SubHeading = "";
						toadd.LinkData = today_dt.ToString("yyyyMMdd");
						toadd.status = "DATEHEADER";
						tableItems.Add(toadd);
					}
					last_day = today_dt;
				}
				else if (last_lat > -999 && last_lon > -999 && items[n].lat > -999 && items[n].lon > -999)
				{
					// Walking time is computed only between items on the same day; the first item
					// of a day gets 0.
					walk_mins = CalculateEdinburghTimeToWalkMins(last_lat, last_lon, items[n].lat, items[n].lon, user.speed);
				}
				last_lat = items[n].lat;
				last_lon = items[n].lon;
				toadd = new TableItem();
                Common util = new Common();
                toadd.Heading = "";
                // Status precedence is disabled, then confirmed ("C"), then ignored, then
                // provisional.
                if (util.ShouldDisableResult(items[n]))
                {
                    toadd.status = "DISABLED";
				}
				else if (items[n].status == "C") toadd.status = "CONFIRMED";
				else if (items[n].is_performance_ignored) toadd.status = "IGNORED";
				else toadd.status = "PROVISIONAL";
				DateTime to_time_with_travel;
				DateTime earliest_possible_next_time;
                util.GetDDMMDisplayDate(items[n].date_from, ref today_note, ref today_new);
                // Overlap test: the previous end plus walk time plus min_gap, minus one minute,
                // must not pass this start. With a previous end of 19:00, a 10-minute walk and a
                // gap of 15, the limit is 19:24, so a 19:20 start is marked OVERLAP and a 19:25
                // start is not. The first item compares against a time far before any item and
                // never overlaps.
                to_time_with_travel = last_to_time_with_travel.AddMinutes(walk_mins);
                to_time_with_travel = to_time_with_travel.AddMinutes(user.min_gap);
                earliest_possible_next_time = to_time_with_travel.AddMinutes(-1);
                // Holds this item's end only; walk time and gap are added when the next item is
                // checked.
                last_to_time_with_travel = items[n].date_to;
                toadd.Heading = toadd.Heading + items[n].date_from.ToString("HH:mm") + "-" + items[n].date_to.ToString("HH:mm") + " - " + items[n].free_text;
				toadd.SubHeading = items[n].venue_name;
				toadd.LinkData = items[n].show_autoinc;
				toadd.LinkData2 = items[n].autoinc;
				toadd.LinkData3 = items[n].performance_autoinc;
				toadd.dte = items[n].date_from;
				if (earliest_possible_next_time > items[n].date_from)
				{
					// The suffix produces statuses such as CONFIRMEDOVERLAP or PROVISIONALOVERLAP,
					// and the heading gains the word OVERLAP.
					toadd.status += "OVERLAP";
					toadd.Heading = items[n].date_from.ToString("HH:mm") + "-" + items[n].date_to.ToString("HH:mm") + " - OVERLAP - " + items[n].free_text;
                }
				tableItems.Add(toadd);
			}
			if (noitems == 0)
			{
				toadd = new TableItem();
				toadd.Heading = "No Shows Found";
				toadd.SubHeading = "Please add Shows to your Wishlist, then click Calculate above to schedule shows.";
				toadd.LinkData = "";
				toadd.status = "INFO";
				tableItems.Add(toadd);
			}
			if (today_note != "")
			{
				toadd = new TableItem();
				toadd.Heading = today_note;
				toadd.SubHeading = today_new;
				toadd.LinkData = "";
				toadd.status = "INFO";
				tableItems.Add(toadd);
			}
			string tots = "Shows: " + noitems.ToString();
			if (tot_2for1 > 0)
			{
				tots = tots + "    2For1: " + tot_2for1.ToString();
			}
			if (tot_friends2for1 > 0)
			{
				tots = tots + "    Friends 2For1: " + tot_friends2for1.ToString();
			}
			// For example, 4 shows with one 2-for-1 and £42.5 in total read "Shows: 4    2For1: 1
			// Total: £42.50".
			tots = tots + "    Total: £" + tot_cost.ToString("############0.00");
			RunOnUiThread(() =>
			{
				Recal.Visibility = Android.Views.ViewStates.Visible;
				lblTotals.Text = tots;
				adp.NotifyDataSetChanged();
				viewCal.SetSelection(0);
			});
        }
		/// <summary>
		/// Returns the first overlap's message, or "" when there is none or no user is signed in.
		/// It uses the same end-plus-walk-plus-gap-minus-one-minute rule as DisplayTable, but skips
		/// disabled items, includes finished ones and keeps counting walking time across days. It
		/// reads lblRecalc, so it must run on the UI thread after that label's visibility is set.
		/// </summary>
		protected string CheckForOverlaps(ref FringeSVC.CalcScheduleItem[] lis, FringeSVC.DBUser user)
		{
			if (ThisApp.token == "") return "";
			int min_gap = user.min_gap;

			Common util = new Common();
			var last_to_time = new DateTime();
			var last_to_time_with_travel = last_to_time.AddYears(100);
			double last_lat = -999;
			double last_lon = -999;
			foreach (var one_item in lis)
			{
				if (util.ShouldDisableResult(one_item)) continue;
				double walk_mins;
				if (last_lat > -999 && last_lon > -999 && one_item.lat > -999 && one_item.lon > -999)
				{
					walk_mins = CalculateEdinburghTimeToWalkMins(last_lat, last_lon, one_item.lat, one_item.lon, user.speed);
				}
				else
				{
					walk_mins = 0;
				}
				last_to_time_with_travel = last_to_time.AddMinutes(walk_mins);
				last_to_time_with_travel = last_to_time_with_travel.AddMinutes(min_gap);
				if (last_to_time_with_travel.AddMinutes(-1) > one_item.date_from)
				{
					// A hidden recalculate label means no recalculation is pending, so the message
					// blames manual scheduling; otherwise it offers calculating as the remedy.
					if (lblRecalc.Visibility == Android.Views.ViewStates.Gone)
					{
						return "You have manually scheduled shows that overlap (highlighted in yellow below). Please manually correct and re-calculate.";
					}
					else
					{
						return "There are also shows that overlap (highlighted in yellow below), calculating may fix this.";
					}
				}
				last_to_time = one_item.date_to;
				last_lat = one_item.lat;
				last_lon = one_item.lon;
			}
			return "";
		}
		/// <summary>
		/// Asks the service to refresh the user's recommendations unless already_updated is true,
		/// then lists up to g_recommendations_max results. A non-empty list ends with two action
		/// rows, "more" and "add all". An empty list checks the token before showing the no-results
		/// row.
		/// </summary>
		public void DisplayRecommendations(bool already_updated = false)
        {
			RunOnUiThread(() =>
			{
				lblRecalc.Visibility = Android.Views.ViewStates.Gone;
			});
			FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
            if (!already_updated)
            {
                // The More and Add All paths skip this step, so they only re-read the list using
                // the same search terms.
                fs.UpdateAllShowsForUser(ThisApp.token,g_recommendation_keywords, g_recommendation_moredetails, g_recommendation_use_wishlist);
            }
            var results = fs.GetRecommendations(ThisApp.token,g_recommendations_max);
            int results_used = 0;
            tableItems.Clear();
            TableItem ti;
            Common util = new Common();
			foreach (var one_result in results)
            {
				results_used++;
				ti = new TableItem();
				ti.Heading = one_result.title;
				ti.SubHeading = util.RestrictToChars(one_result.description,MAX_CHARACTERS_FOR_RECOMMENDATION_DISPLAY);
				ti.LinkData = one_result.show_autoinc.ToString();
                ti.status = "RECOMMENDATION";
				// The score is kept on the row so AddAllRecommendationsToWishlist can pass it to
				// SetWishlistFromRecommendation.
				ti.recommend_val = one_result.score;
				tableItems.Add(ti);
            }
			if (results_used == 0)
			{
				FringeSVC.DBUser dbu = new FringeSVC.DBUser();
				fs.GetUserDetailsFromDB(ThisApp.token, ref dbu);
				if (dbu.usernumber <= 0)
				{
					RunOnUiThread(() =>
					{
						util.HandleLoggedOffByServer(this, uiv);
					});
					return;
				}
				ti = new TableItem();
				ti.Heading = "No recommendations found.";
				ti.SubHeading = "Please use more search terms or more specific terms, and re-try.";
				ti.LinkData = "";
				ti.status = "INFO";
				tableItems.Add(ti);
			}
			else
			{
				ti = new TableItem();
				ti.Heading = "Show More Recommendations.";
				ti.SubHeading = "";
				ti.LinkData = "";
				ti.status = "MORERECOMMENDATIONS";
				tableItems.Add(ti);
				ti = new TableItem();
				ti.Heading = "Add All Recommendations to WishList";
				ti.SubHeading = "Add Shows currently displayed to Wishlist";
				ti.LinkData = "";
				ti.status = "ADDALLRECOMMENDATIONSTOWISHLIST";
				tableItems.Add(ti);

			}
			RunOnUiThread(() =>
			{
				adp.NotifyDataSetChanged();
				viewCal.SetSelection(0);
			});
        }
		/// <summary>
		/// Adds the same 25 as the More row in Lst_ItemClick. The list changes only at the next
		/// DisplayRecommendations call.
		/// </summary>
		public void IncreaseRecommendationsDisplayed()
		{
			g_recommendations_max += 25;
        }
		/// <summary>
		/// Position n comes from the list view. An index past the end throws from the List indexer.
		/// </summary>
		public string GetLinkData(int n, ref string status)
        {
            var ret = tableItems[n];
			status = ret.status;
            return ret.LinkData;
        }
		public void GetLinkData2(int n, ref string LinkData1, ref string LinkData2, ref string status)
		{
			var ret = tableItems[n];
			status = ret.status;
			LinkData1 = ret.LinkData;
			LinkData2 = ret.LinkData2;
		}
		/// <summary>
		/// from_performance_data reflects the screen mode, a positive g_show_autoinc, not anything
		/// stored on the row.
		/// </summary>
		public void GetLinkData3(int n, ref string LinkData1, ref string LinkData2, ref string LinkData3, ref string status,
            ref DateTime dte, ref bool from_performance_data)
		{
			var ret = tableItems[n];
			status = ret.status;
			LinkData1 = ret.LinkData;
			LinkData2 = ret.LinkData2;
			LinkData3 = ret.LinkData3;
            dte = ret.dte;
            from_performance_data = (g_show_autoinc > 0);
		}
		/// <summary>
		/// Returns 0 when speed is not positive or when lat1, lon1 or lat2 is an unknown marker.
		/// Otherwise the result is distance divided by speed per minute: a distance of 0.5 at speed
		/// 3 gives 0.5 / 0.05 = 10.
		/// </summary>
		public double CalculateEdinburghTimeToWalkMins(double lat1, double lon1, double lat2, double lon2, double speed)
		{
			if (speed <= 0 || lat1 < -900 || lon1 < -900 || lat2 <= -900 || lat2 <= -900) return 0;
			return CalculateEdinburghDistance(lat1, lon1, lat2, lon2) / (speed / 60.0);
		}
		/// <summary>
		/// Multiplies the absolute latitude difference and the absolute longitude difference each
		/// by its own fixed factor and adds the two, rather than taking a straight-line distance.
		/// </summary>
		protected double CalculateEdinburghDistance(double lat1, double lon1, double lat2, double lon2)
		{
			var dlat = Math.Abs(lat2 - lat1) * 69.18387440030354;
			var dlon = Math.Abs(lon2 - lon1) * 38.81901595870684;
			return dlat + dlon;
		}
		/// <summary>
		/// Dispatches a tap on the row's status. Through GetLinkData3, LinkedShows receives
		/// LinkData, performance_autoinc receives LinkData2 and venue_or_perf receives LinkData3.
		/// Header, action and info rows are handled first. Any other row opens the show screen when
		/// LinkData is a real id, and the add-calendar screen otherwise.
		/// </summary>
		void Lst_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
            bool from_performance_data = false;
			string LinkedShows = "";
			string status = "";
			string performance_autoinc = "";
			string venue_or_perf = "";
            DateTime dtein = new DateTime(1900, 1, 1);
			GetLinkData3(e.Position, ref LinkedShows, ref performance_autoinc, ref venue_or_perf, ref status, ref dtein,
                ref from_performance_data);
			// INFO rows do nothing. INFOSHOW rows have a different status and fall through to the
			// show screen.
			if (status == "INFO" || LinkedShows == "INFO") return;
			if (status == "VENUEHEADER")
			{
				Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(VenueViewController));
				var cc = new List<string>();
				cc.Add(venue_or_perf);
				intent.PutStringArrayListExtra("venue", cc);
				this.StartActivity(intent);
				return;
			} else if (status == "DATEHEADER")
			{
				Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(MapViewController));
				var cc = new List<string>();
				cc.Add("");
				// LinkData holds yyyyMMdd: characters 0-3 give the year, 4-5 the month and 6-7 the
				// day, rebuilt here as dd/MMM/yyyy for the map screen.
				cc.Add(new DateTime(Convert.ToInt32(LinkedShows.Substring(0, 4)), Convert.ToInt32(LinkedShows.Substring(4, 2)), Convert.ToInt32(LinkedShows.Substring(6, 2))).ToString("dd/MMM/yyyy"));
				intent.PutStringArrayListExtra("map", cc);
				this.StartActivity(intent);
				return;
			}
            else if (status == "FINISHEDSHOWS")
            {
                RefreshCalendar();
                return;
            }
			else if (status == "NOLOCATION")
			{
                EnterLocation();
				return;
			}
            else if (status == "MORERECOMMENDATIONS")
            {
                // Same increase as IncreaseRecommendationsDisplayed, after which the list is
                // re-read without refreshing the recommendations.
                g_recommendations_max += 25;
                uiv.Visibility = Android.Views.ViewStates.Visible;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        DisplayRecommendations(true);
                        RunOnUiThread(() =>
                        {
                            uiv.Visibility = Android.Views.ViewStates.Gone;
                        });
                    }
                    catch(Exception e2)
                    {
                        RunOnUiThread(() =>
                        {
                            Common utils = new Common();
                            utils.ShowError(this);
                            uiv.Visibility = Android.Views.ViewStates.Gone;
                        });
                    }
                }
                );
                return;
            }
            else if (status == "ADDALLRECOMMENDATIONSTOWISHLIST")
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
				builder.SetTitle("Confirmed");
				builder.SetMessage("Are you sure you want to add all these shows to your WishList?");
				builder.SetPositiveButton("Yes", AddAllRecommendationsToWishlist);
				builder.SetNegativeButton("No", DoNothing);
				builder.Show();
				return;
			}
            else if (status == "APPCALENDAR")
			{
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
				builder.SetTitle("Sync To Calendar");
				builder.SetMessage("This will add all items on your schedule to a \"SyvaTec\" Calendar on your phone Calendar App. Click Yes to continue, and allow SyvaTec access to your calendars if prompted.");
				builder.SetPositiveButton("Yes", SyncToCalendar);
				builder.SetNegativeButton("No", DoNothing);
				builder.Show();
				return;
			}
			// The ids "", "-1" and "0" mean no show. A guest on a performance list is sent back by
			// finishing this screen instead of opening the show.
			if (LinkedShows != "" && LinkedShows != "-1" && LinkedShows != "0")
			{
				if (from_performance_data && ThisApp.token == "")
				{
					Finish();
					return;
				}
				Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(ShowViewController));
				var cc = new List<string>();
				cc.Add(LinkedShows);
				cc.Add(venue_or_perf);
				cc.Add(status);
				// The show screen receives five entries: show id, LinkData3, status, the row's
				// time as dd/MMM/yyyy HH:mm:ss, and the Y/N performance-mode flag.
				cc.Add(dtein.ToString("dd/MMM/yyyy HH:mm:ss"));
				cc.Add(from_performance_data ? "Y" : "N");
                intent.PutStringArrayListExtra("show", cc);
				this.StartActivity(intent);
			}
			else
			{
				// Rows without a show id, such as schedule items with show id "-1", open the
				// add-calendar screen with their LinkData2, which for schedule rows is the item's
				// autoinc.
				Android.Content.Intent intent = new Android.Content.Intent(this.ApplicationContext, typeof(AddCalendarItemViewController));
				var cc = new List<string>();
				cc.Add(performance_autoinc);
				intent.PutStringArrayListExtra("addcal", cc);
				this.StartActivity(intent);
			}

		}
        /// <summary>
        /// Prompts for a venue number or postcode. OK passes the trimmed text on, and Cancel does
        /// nothing.
        /// </summary>
        protected void EnterLocation()
        {
			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
			builder.SetTitle("Enter Location");
			builder.SetMessage("Enter either Fringe Venue Number or your Postcode");
			Android.Widget.EditText inp = new Android.Widget.EditText(this);
			builder.SetView(inp);
			builder.SetPositiveButton("OK", (object d, Android.Content.DialogClickEventArgs e) =>
			{
				ProcessEnteredLocation(inp.Text.Trim());
			});
			builder.SetNegativeButton("Cancel", DoNothing);
			builder.Show();
		}        
		/// <summary>
		/// Text that parses as a positive integer is treated as a venue number, so "123" asks for
		/// venue 123. Anything else, including 0, is looked up as an upper-cased postcode. If the
		/// lookup leaves -999, DisplayNearbyShows ignores the overrides and falls back to the
		/// device location. The search runs on a pool thread.
		/// </summary>
		protected void ProcessEnteredLocation(string loc_string)
        {
			uiv.Visibility = Android.Views.ViewStates.Visible;
			g_include_finished_shows = true;
			string token = ThisApp.token;
			if (token == "") token = "YOUR_GUEST_TOKEN";
			double lat = -999;
			double lon = -999;
			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					int venue_num = -1;
					try
					{
						venue_num = Convert.ToInt32(loc_string);
					}
					catch
					{

					}
					FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
					if (venue_num > 0)
					{
						fs.GetLonLatForVenueNumber(token, venue_num.ToString(), ref lat, ref lon);
					}
					else
					{
						fs.GetLatLonFromPostcode(token, loc_string.ToUpper(), ref lat, ref lon);
					}
					DisplayNearbyShows(lat, lon);
					RunOnUiThread(() =>
					{
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
				catch (Exception e2)
				{
					RunOnUiThread(() =>
					{
						Common utils = new Common();
						utils.ShowError(this);
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
			});
		}
        /// <summary>
        /// Shows a long toast; it is used for success messages as well as errors.
        /// </summary>
        protected void SetErrorMessage(string mess)
        {
			Android.Widget.Toast.MakeText(this.BaseContext, mess, Android.Widget.ToastLength.Long).Show();
		}
		/// <summary>
		/// Handler for dialog buttons that only close the dialog.
		/// </summary>
		protected void DoNothing(object sender, EventArgs e)
        {

        }
		/// <summary>
		/// On a pool thread, adds every listed recommendation to the wishlist with its score,
		/// skipping the two action rows, then re-reads the recommendations without refreshing them.
		/// </summary>
		protected void AddAllRecommendationsToWishlist(object sender, EventArgs e)
		{
			Common utils = new Common();
			uiv.Visibility = Android.Views.ViewStates.Visible;
			FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					foreach (var one_res in tableItems)
					{
						if (one_res.status == "ADDALLRECOMMENDATIONSTOWISHLIST") continue;
						if (one_res.status == "MORERECOMMENDATIONS") continue;
						fs.SetWishlistFromRecommendation(ThisApp.token, one_res.LinkData, true, one_res.recommend_val);
					}
					DisplayRecommendations(true);
					RunOnUiThread(() =>
					{
						uiv.Visibility = Android.Views.ViewStates.Gone;
						SetErrorMessage("All Recommendations added to Wishlist successfully, some more will be displayed.");
					});
				}
				catch (Exception e2)
				{
					RunOnUiThread(() =>
					{
						utils.ShowError(this);
						uiv.Visibility = Android.Views.ViewStates.Gone;
					});
				}
			});
		}
        /// <summary>
        /// Handler for the FINISHEDSHOWS row: turns on finished items and redraws the schedule on a
        /// pool thread.
        /// </summary>
        protected void RefreshCalendar()
        {
            Common utils = new Common();
            uiv.Visibility = Android.Views.ViewStates.Visible;
			g_include_finished_shows = true;
			trying_to_sync = false;

            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    DisplayTable();
                    RunOnUiThread(() =>
                    {
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
                catch (Exception e2)
                {
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = Android.Views.ViewStates.Gone;
                    });
                }
            }
            );
        }

		/// <summary>
		/// Passes the result to Xamarin.Essentials first. When a sync was waiting and both calendar
		/// permissions are now granted, the sync starts; a denied request does nothing further.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			if (trying_to_sync)
			{
				var write_perm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteCalendar);
				var read_perm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadCalendar);

				if (write_perm == Android.Content.PM.Permission.Granted && read_perm == Android.Content.PM.Permission.Granted)
				{
					SyncToCalendarOK();
				}
			}
		}
		/// <summary>
		/// Starts the sync directly when both calendar permissions are held. Otherwise
		/// trying_to_sync is set before the request, so the resume after the prompt skips reloading
		/// and the result handler can continue. Both branches request the same two permissions with
		/// request code 1.
		/// </summary>
		protected void SyncToCalendar(object sender, EventArgs e)
		{
			var write_perm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteCalendar);
			var read_perm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadCalendar);

			if (write_perm == Android.Content.PM.Permission.Granted && read_perm == Android.Content.PM.Permission.Granted)
			{
				SyncToCalendarOK();
			}
			else
			{
				trying_to_sync = true;
				if (Android.Support.V4.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteCalendar))
				{
					string[] cals = { Android.Manifest.Permission.WriteCalendar, Android.Manifest.Permission.ReadCalendar };
					Android.Support.V4.App.ActivityCompat.RequestPermissions(this, cals, 1);
				}
				else
				{
					Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteCalendar, Android.Manifest.Permission.ReadCalendar }, 1);
				}
			}
		}
		/// <summary>
		/// Finds or creates the device calendar with the app's display name. Then, on a pool
		/// thread, it reads the schedule, and back on the UI thread it reconciles that calendar's
		/// events with it: unmatched items are inserted, changed ones are inserted anew, and
		/// leftover generated events are deleted. A failure to find or create the calendar ends
		/// with a toast.
		/// </summary>
		protected void SyncToCalendarOK()
		{
			Common utils = new Common();
			this.RunOnUiThread(() =>
			{
				uiv.Visibility = Android.Views.ViewStates.Visible;
				Recal.Visibility = Android.Views.ViewStates.Gone;
			});
			int calno = -1;
			Android.Database.ICursor cursor;
			try
			{
				Android.Net.Uri calendars = Android.Provider.CalendarContract.Calendars.ContentUri;
				// Column 0 is the calendar id and column 1 the display name compared below.
				string[] calendars_projection = { Android.Provider.CalendarContract.Calendars.InterfaceConsts.Id, Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName };
				var cl = new Android.Support.V4.Content.CursorLoader(this, calendars, calendars_projection, null, null, null);

				cursor = (Android.Database.ICursor)cl.LoadInBackground();
				cursor.MoveToFirst();
				// calno is the row position, not the calendar id; the id is read from that row
				// later.
				for (int n = 0; n < cursor.Count; n++)
				{
					if (cursor.GetString(1) == "SyvaTec")
					{
						calno = n;
						break;
					}
					cursor.MoveToNext();
				}
				if (calno == -1)
				{
					Android.Net.Uri sync_calendars = Android.Provider.CalendarContract.Calendars.ContentUri;
					Android.Content.ContentValues cv = new Android.Content.ContentValues();
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName, "SyvaTec");
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountType,
								Android.Provider.CalendarContract.AccountTypeLocal);
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.Name, "SyvaTec");
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, "SyvaTec");
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarColor, (int)Android.Graphics.Color.Red);
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.OwnerAccount, "SyvaTec");
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.Visible, true);
					cv.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.SyncEvents, true);
					// The query parameters mark the insert as coming from a sync adapter for a
					// local account, which Android requires when creating a calendar.
					sync_calendars = sync_calendars.BuildUpon()
								.AppendQueryParameter(Android.Provider.CalendarContract.CallerIsSyncadapter, "true")
								.AppendQueryParameter(Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName, "SyvaTec")
								.AppendQueryParameter(Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountType, Android.Provider.CalendarContract.AccountTypeLocal).Build();
					var uri = this.ContentResolver.Insert(sync_calendars, cv);
					// The first cursor is closed, and the calendars are read again to find the row
					// just inserted.
					cursor.Close();
					cl = new Android.Support.V4.Content.CursorLoader(this, calendars, calendars_projection, null, null, null);

					cursor = (Android.Database.ICursor)cl.LoadInBackground();
					cursor.MoveToFirst();
					for (int n = 0; n < cursor.Count; n++)
					{
						if (cursor.GetString(1) == "SyvaTec")
						{
							calno = n;
							break;
						}
						cursor.MoveToNext();
					}
				}
			}
			catch (Exception e2)
			{
				this.RunOnUiThread(() =>
				{
					uiv.Visibility = Android.Views.ViewStates.Gone;
					Recal.Visibility = Android.Views.ViewStates.Visible;
					SetErrorMessage("Could not find or create a valid calendar. Please check your calendar and app settings.");
				});
				return;
			}
			// calno is still -1 when even the re-read found no calendar with that name.
			if (calno < 0)
			{
				this.RunOnUiThread(() =>
				{
					uiv.Visibility = Android.Views.ViewStates.Gone;
					Recal.Visibility = Android.Views.ViewStates.Visible;
					SetErrorMessage("Could not find a valid calendar. Please check your calendar and app settings.");
				});
				return;
			}

			// Set inside the UI-thread callback when the events query returns null, and read there
			// for the final message.
			bool any_errors = false;
			ThreadPool.QueueUserWorkItem(o =>
			{
				FringeSVC.FringeService2020 fs = new FringeSVC.FringeService2020();
				var items = fs.ReadCalendarFromDB(ThisApp.token, false);
				// The cursor from the calendar lookup is reused here on another thread. calno is
				// the row index found when the "SyvaTec" display name matched, so moving to
				// it gives that calendar's id in column 0.
				cursor.MoveToPosition(calno);
				int calId = cursor.GetInt(0);
				cursor.Close();
				var eventsUri = Android.Provider.CalendarContract.Events.ContentUri;
				string[] eventsProjection =
				{
				Android.Provider.CalendarContract.Events.InterfaceConsts.Id,
				Android.Provider.CalendarContract.Events.InterfaceConsts.Title,
				Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart,
				Android.Provider.CalendarContract.Events.InterfaceConsts.Dtend,
				Android.Provider.CalendarContract.Events.InterfaceConsts.EventLocation,
				Android.Provider.CalendarContract.Events.InterfaceConsts.Description
			};
				this.RunOnUiThread(() =>
				{
					// Reads only this calendar's events, sorted by start. Column 1 is the title, 2
					// and 3 the start and end in milliseconds, 4 the location and 5 the
					// description.
					var cursor2 = (Android.Database.ICursor)(new Android.Support.V4.Content.CursorLoader(this, eventsUri, eventsProjection,
						String.Format("calendar_id={0}", calId), null, "dtstart ASC")).LoadInBackground();
					if (cursor2 == null)
					{
						any_errors = true;
					}
					else
					{
						cursor2.MoveToFirst();
						// One flag per cursor row marks events claimed by a schedule item;
						// unclaimed rows are candidates for deletion.
						List<bool> written = new List<bool>();
						for (int i = 0; i < cursor2.Count; i++)
						{
							written.Add(false);
						}
						foreach (var one_item in items)
						{
							// Matches an existing event only by exact title, and each cursor row
							// can be claimed once through written[i], so two schedule items with
							// the same title map to two separate events. A match leaves the cursor
							// on its row for the comparison below.
							var got_one = -1;
							cursor2.MoveToFirst();
							for (int i = 0; i < cursor2.Count; i++)
							{
								if (!written[i] && cursor2.GetString(1) != null && cursor2.GetString(1) == one_item.free_text)
								{
									got_one = i;
									written[i] = true;
									break;
								}
								cursor2.MoveToNext();
							}
							// Times are moved back one hour and then read as UTC by GetDateTimeMS,
							// so a 19:30 start is stored as 18:30 UTC in milliseconds.
							var start_adj = one_item.date_from.AddHours(-1);
							var end_adj = one_item.date_to.AddHours(-1);
							var start_ms = GetDateTimeMS(start_adj);
							var end_ms = GetDateTimeMS(end_adj);
							var title_new = one_item.free_text;
							var loc_new = one_item.venue_name + ", " + one_item.postcode;
							if (got_one < 0)
							{
								Android.Content.ContentValues values = new Android.Content.ContentValues();
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId, calId);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Title, title_new);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Description, "(Generated by SyvaTec)");
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart, start_ms);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtend, end_ms);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventLocation, loc_new);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventTimezone, "GB");
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventEndTimezone, "GB");
								var uri = this.ContentResolver.Insert(Android.Provider.CalendarContract.Events.ContentUri, values);
							}
							else if (cursor2.GetLong(2) != start_ms || cursor2.GetLong(3) != end_ms ||
								cursor2.GetString(1) != title_new || cursor2.GetString(4) != loc_new)
							{
								// A changed event is released so the cleanup pass deletes it,
								// since its description carries the generated marker. A
								// replacement with the new values is inserted here.
								written[got_one] = false;
								Android.Content.ContentValues values = new Android.Content.ContentValues();
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId, calId);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Title, title_new);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Description, "(Generated by SyvaTec)");
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart, start_ms);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtend, end_ms);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventLocation, loc_new);
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventTimezone, "GB");
								values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventEndTimezone, "GB");
								var uri = this.ContentResolver.Insert(Android.Provider.CalendarContract.Events.ContentUri, values);
							}
						}
						cursor2.MoveToFirst();
						for (int i = 0; i < cursor2.Count; i++)
						{
							// Only unclaimed events whose description contains the app name are
							// deleted, so events the user added by hand to this calendar are kept.
							// GetString(5) is null for events without a description.
							if (!written[i] && cursor2.GetString(5) != null && cursor2.GetString(5).Contains("SyvaTec"))
							{
								List<string> km = new List<string>();
								km.Add(cursor2.GetString(0));
								this.ContentResolver.Delete(Android.Provider.CalendarContract.Events.ContentUri, "_id=?", km.ToArray());
							}
							cursor2.MoveToNext();
						}
						cursor2.Close();
					}
					// any_errors is true only when the events query returned null.
					uiv.Visibility = Android.Views.ViewStates.Gone;
					Recal.Visibility = Android.Views.ViewStates.Visible;
					SetErrorMessage("The Sync to Calendar has been completed " + (any_errors ? "although there were some errors, please retry." : "successfully.") + " Open your Calendar app to see the results.");
				});
			});
		}
		/// <summary>
		/// Builds epoch milliseconds by reading the DateTime's fields as UTC wall-clock time and
		/// ignoring its Kind. Calendar months are zero-based, hence Month - 1. Clear sets the
		/// seconds and milliseconds to 0, so the same time always gives the same value.
		/// </summary>
		protected long GetDateTimeMS(DateTime d)
		{
			Java.Util.Calendar c = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.GetTimeZone("UTC"));
			c.Clear();
			c.Set(d.Year, d.Month - 1, d.Day, d.Hour, d.Minute);
			return c.TimeInMillis;
		}
	}
}
