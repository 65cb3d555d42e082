/*
 * Android activity that lists shows for a text search, the wishlist, the wishlist entries not on
 * the schedule, or an A–Z/genre browse, chosen from a string list passed in the intent under
 * "srch". OnCreate parses that list into the g_ fields, builds the list view over the shared
 * static tableItems list, then runs DisplayTable on a thread-pool thread. DisplayTable queries
 * FringeService2020 and swaps the rows into the list on the UI thread. Tapping a row with a
 * numeric LinkData opens ShowViewController with that value.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using System;
using System.Threading;
using System.Collections.Generic;
using ElteVex.FringeSVC;
using System.Linq;

using Xamarin.Essentials;

namespace ElteVex
{
    [Activity(Label = "Search", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/MyTheme")]
    public class SearchViewController : Activity
    {
        private ProgressBar uiv;


        /// <summary>
        /// Static, so it is shared by every instance. In this code it is only cleared and refilled
        /// inside RunOnUiThread, the thread the adapter reads it from.
        /// </summary>
        protected static List<TableItem> tableItems;
        protected string g_srch;

        protected bool g_wishlist;
        protected bool g_wishlist_not_on_calendar;
        protected string g_AZ;
        protected string g_genre;
        private bool already_shown;
        private bool already_displayed;

        private ListView viewSearch;
        private TableSource adp;

        /// <summary>
        /// AZ and genre default to empty; a non-empty value in either one selects browse mode, both
        /// for the title and for the query in DisplayTable.
        /// </summary>
        protected void InitSearchViewController(string srch, bool wishlist, bool wishlist_not_on_calendar, string AZ="", string genre="")
        {
            g_srch = srch;
            g_wishlist = wishlist;
            g_wishlist_not_on_calendar = wishlist_not_on_calendar;
            g_AZ = AZ;
            g_genre = genre;
            already_shown = false;
            already_displayed = false;
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            // Expected order is search text, wishlist flag, not-on-calendar flag, then optionally
            // AZ and genre, with flags true only for "Y". Fewer than three entries return before
            // the layout is set. Exactly four entries take the three-argument path, so prms[3] is
            // ignored. For example, ["", "Y", "N"] gives wishlist mode titled "Wishlist".
            IList<string> prms = Intent.Extras.GetStringArrayList("srch") ?? new string[] { };
            if (prms.Count < 3) return;
            if (prms.Count == 5)
                InitSearchViewController(prms[0], (prms[1] == "Y" ? true : false), (prms[2] == "Y" ? true : false), prms[3], prms[4]);
            else
                InitSearchViewController(prms[0], (prms[1] == "Y" ? true : false), (prms[2] == "Y" ? true : false));

            SetContentView(Resource.Layout.SearchView);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBar1);
            uiv.Visibility = ViewStates.Visible;
            viewSearch = FindViewById<ListView>(Resource.Id.lstSearch);


            // The adapter wraps this same list object, so the in-place Clear and AddRange in
            // DisplayTable show up once NotifyDataSetChanged is called.
            tableItems = new List<TableItem>();
            adp = new TableSource(this, tableItems);
            viewSearch.Adapter = adp;


            viewSearch.ItemClick += Lst_ItemClick;


            Android.Widget.Toolbar toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            // Title precedence matches the query choice in DisplayTable: browse first, then
            // wishlist not on schedule, then wishlist, otherwise search.
            if ((g_AZ != "") || (g_genre != ""))
            {
                Title = "Browse";
            }
            else if (g_wishlist_not_on_calendar)
            {
                Title = "Wishlist not on Schedule";
            }
            else if (g_wishlist)
                Title = "Wishlist";
            else
                Title = "Search";

            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Color.Rgb(255, 255, 255));

            // Any exception from the service call or from building rows shows a generic error and
            // hides the spinner, leaving the list empty.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    DisplayTable();
                }
                catch
                {
                    Common utils = new Common();
                    utils.ShowError(this, "", "");
                    RunOnUiThread(() => { uiv.Visibility = ViewStates.Gone; });
                }


            });



        }







        protected override void OnResume()
        {

            base.OnResume();
            // Whenever ThisApp.return_to_main_menu is true, this activity finishes as soon as it
            // resumes.
            if (ThisApp.return_to_main_menu)
            {
                this.Finish();

            }

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        void Lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The "No Shows Found" placeholder row has status INFO and ignores taps.
            if (tableItems[e.Position].status == "INFO")
                return;

            string st_autoinc = tableItems[e.Position].LinkData;
            try
            {
                // The parse only checks that LinkData is an integer, and a non-numeric value drops
                // the tap. The original string, not the parsed number, is what gets passed on.
                int i = Convert.ToInt32(st_autoinc);
            }
            catch
            {
                return;
            }


            Intent showView = new Intent(this.ApplicationContext, typeof(ShowViewController));

            // ShowViewController receives five entries: the show's autoinc first, then four empty
            // strings.
            List<string> prms = new List<string>
            {
                st_autoinc,"","","",""
            };

            showView.PutStringArrayListExtra("show", prms);
            this.StartActivity(showView);
        }

        protected void DisplayTable()
        {
            FringeService2020 svc = new FringeService2020();
            EdSearchResult[] results;

            string mytoken = ThisApp.token;
            // An empty token is replaced by a fixed default before any service call.
            if (mytoken == "") mytoken = "YOUR_DEFAULT_TOKEN";

            if ((g_AZ != "") || (g_genre != ""))
                results = svc.GetSearchInfo(mytoken, g_AZ, false, g_genre, true);
            else
                if (g_wishlist_not_on_calendar)
                results = svc.ReadWishlistNotOnCalendarFromDB(mytoken);
            else
                results = svc.GetSearchInfo(mytoken, g_srch, g_wishlist, "", false);



            // The rows are built here and handed to the adapter's list on the UI thread.
            List<TableItem> rows = new List<TableItem>();
            // GetUpperBound(0) is the last index, so the loop visits every result, and an empty
            // array adds nothing.
            for (int j = 0; j <= results.GetUpperBound(0); j++)
            {
                TableItem item = new TableItem();
                item.Heading = results[j].title;
                item.SubHeading = results[j].venue;
                item.LinkData = results[j].autoinc;
                item.status = "SEARCH";
                rows.Add(item);

            }
            // Zero results give one INFO row, which Lst_ItemClick and GetLinkData treat as a
            // non-link.
            if (rows.Count == 0)
            {
                TableItem item = new TableItem();
                item.Heading = "No Shows Found";
                item.SubHeading = "";
                item.LinkData = "";
                item.status = "INFO";
                rows.Add(item);

            }
            // Every change to the shared list and the views happens here on the UI thread. The
            // list then scrolls back to the top and the spinner is hidden.
            RunOnUiThread(() => { tableItems.Clear(); tableItems.AddRange(rows); adp.NotifyDataSetChanged(); viewSearch.SetSelection(0); uiv.Visibility = ViewStates.Gone; });
            return;
        }
        public string GetLinkData(int n)
        {
            TableItem item;
            item = tableItems[n];
            // Returns "INFO" for the placeholder row instead of its empty LinkData.
            if (item.status == "INFO") return "INFO";
            return item.LinkData;
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards permission results to Xamarin.Essentials so that its pending permission
            // requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
