/*
 * Builds a list of counts from a single service search over the whole catalogue. OnCreate binds an
 * empty list to the adapter and starts a pool thread. The thread calls GetSearchInfo, builds the
 * rows and posts them to the UI thread, which appends them and tells the adapter to redraw. On any
 * exception an error is shown instead, and the progress bar is hidden on both paths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// Fringe Stats: counts of shows, performances, venues and shows by genre, from the whole
    /// catalogue.
    /// </summary>
    [Activity(Label = "Fringe Stats", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StatsViewController : Activity
    {
        private ProgressBar uiv;
        private ListView lstStats;
        private TableSource adp;
        private List<TableItem> tableItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Stats);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarStats);
            uiv.Visibility = ViewStates.Visible;
            lstStats = FindViewById<ListView>(Resource.Id.lstStats);

            // Rows are appended to this same list later on the UI thread, followed by
            // NotifyDataSetChanged.
            tableItems = new List<TableItem>();
            adp = new TableSource(this, tableItems);
            lstStats.Adapter = adp;

            Title = "Fringe Stats";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            string mytoken = ThisApp.token;
            if (mytoken == "") mytoken = "YOUR_DEFAULT_TOKEN";

            Common utils = new Common();
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    // The search runs with empty text and false flags, and each result returned
                    // counts as one show.
                    EdSearchResult[] results = svc.GetSearchInfo(mytoken, "", false, "", false);

                    // Rows are built apart from tableItems so that the adapter's list is only
                    // changed on the UI thread.
                    List<TableItem> rows = new List<TableItem>();
                    rows.Add(StatRow("Shows", results.Length));
                    // noshows is summed over all results, so two shows with 20 and 5 give 25
                    // performances.
                    rows.Add(StatRow("Performances", results.Sum(r => r.noshows)));
                    // Venues are counted by distinct venue value, so several shows at one venue
                    // count once.
                    rows.Add(StatRow("Venues", results.Select(r => r.venue).Distinct().Count()));
                    // Each genre gets one row, in ascending key order. For example, 12 results in
                    // one genre give the subheading "12 shows".
                    foreach (var genre in results.GroupBy(r => r.genre).OrderBy(g => g.Key))
                        rows.Add(StatRow(genre.Key, genre.Count(), " shows"));

                    RunOnUiThread(() =>
                    {
                        tableItems.AddRange(rows);
                        adp.NotifyDataSetChanged();
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
                catch
                {
                    // On failure no rows are added, so the list stays empty behind the error.
                    RunOnUiThread(() =>
                    {
                        utils.ShowError(this);
                        uiv.Visibility = ViewStates.Gone;
                    });
                }
            });
        }

        /// <summary>
        /// The heading becomes the row's title and the count, plus any suffix, its subheading. For
        /// example, ("Venues", 3) gives "3".
        /// </summary>
        protected TableItem StatRow(string heading, int count, string suffix = "")
        {
            TableItem item = new TableItem(heading);
            item.SubHeading = count.ToString() + suffix;
            return item;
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
    }
}
