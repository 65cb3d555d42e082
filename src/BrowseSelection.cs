/*
 * Lists the letters A to Z at once, then appends the distinct genres from a full catalogue search
 * once it returns on a pool thread. A tap turns the row into a five-string "srch" extra and opens
 * SearchViewController. The row's position alone decides whether it is sent as a letter or a
 * genre. If the search fails, only the letters remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// The letters A to Z, then the genres found in the catalogue. A tap browses that letter or
    /// genre in SearchViewController.
    /// </summary>
    [Activity(Label = "Browse", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class BrowseSelection : Activity
    {
        private ProgressBar uiv;
        private ListView lstBrowse;
        private TableSource adp;
        private List<TableItem> tableItems;
        /// <summary>
        /// Must equal the number of rows the A-to-Z loop adds, because Lst_ItemClick treats
        /// positions below it as letters. Position 0 is "A", 25 is "Z" and 26 is the first genre.
        /// </summary>
        private const int NO_LETTERS = 26;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.BrowseSelection);
            uiv = FindViewById<ProgressBar>(Resource.Id.progressBarBrowse);
            // The bar shows from the start because the genre load is queued at the end of
            // OnCreate; the letters can be tapped meanwhile.
            uiv.Visibility = ViewStates.Visible;
            lstBrowse = FindViewById<ListView>(Resource.Id.lstBrowse);

            tableItems = new List<TableItem>();
            for (char letter = 'A'; letter <= 'Z'; letter++)
                tableItems.Add(new TableItem(letter.ToString(), true));
            adp = new TableSource(this, tableItems);
            lstBrowse.Adapter = adp;
            lstBrowse.ItemClick += Lst_ItemClick;

            Title = "Browse";

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.SetTitleTextColor(Android.Graphics.Color.Rgb(255, 255, 255));

            string mytoken = ThisApp.token;
            // With no logon, a fixed fallback token replaces the empty one for the search.
            if (mytoken == "") mytoken = "YOUR_DEFAULT_TOKEN";

            Common utils = new Common();
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    FringeService2020 svc = new FringeService2020();
                    // Empty search arguments are passed and each result contributes its genre.
                    // Nulls and blanks are dropped, repeats merged and the rest sorted before they
                    // reach the UI thread.
                    EdSearchResult[] results = svc.GetSearchInfo(mytoken, "", false, "", false);
                    List<string> genres = results.Select(r => r.genre).Where(g => !string.IsNullOrEmpty(g)).Distinct().OrderBy(g => g).ToList();

                    RunOnUiThread(() =>
                    {
                        // Rows are appended to the same list passed to TableSource in OnCreate,
                        // then NotifyDataSetChanged redraws it. This is done on the UI thread
                        // because the adapter's data changes.
                        foreach (string genre in genres)
                            tableItems.Add(new TableItem(genre, true));
                        adp.NotifyDataSetChanged();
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

        void Lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The first rows are the letters, the rest genres.
            string heading = tableItems[e.Position].LinkData;
            bool is_letter = e.Position < NO_LETTERS;

            Intent intent = new Intent(this.ApplicationContext, typeof(SearchViewController));
            // Only the last two slots vary. Tapping "C" sends "C" and an empty genre, and tapping
            // a genre sends an empty letter and that genre; the first three values are fixed.
            List<string> prms = new List<string>
            {
                "", "N", "N", is_letter ? heading : "", is_letter ? "" : heading
            };
            intent.PutStringArrayListExtra("srch", prms);
            StartActivity(intent);
        }
    }
}
