/*
 * Adapter that feeds a list of TableItem rows to an Android list view. The list given to the
 * constructor backs Count and the indexer, and positions index straight into it. For each row,
 * GetView reuses the recycled view or inflates CustomView, writes the heading and subheading into
 * its two text views, then colours the text and background by the row's status string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace ElteVex
{
    public class TableSource : BaseAdapter<TableItem>
    {
        /// <summary>
        /// This is the caller's own list object, so rows added to or removed from it show up in the
        /// next Count and GetView calls.
        /// </summary>
        List<TableItem> items;
        Activity context;
        public TableSource(Activity context, List<TableItem> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            // The id is just the position, so a row's id changes if rows before it are inserted or
            // removed.
            return position;
        }
        public override TableItem this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TableItem item = items[position];
            View view = convertView;

            // Android passes a recycled row in convertView when it has one, and a new row is
            // inflated only when it passes null.
            if (view == null)
            { // no view to re-use, create new

                view = context.LayoutInflater.Inflate(Resource.Layout.CustomView, null);
            };

            var HeaderTextView = view.FindViewById<TextView>(Resource.Id.textHeader);
            var SubHeaderTextView = view.FindViewById<TextView>(Resource.Id.textSubHeader);

            HeaderTextView.Text = item.Heading;  // we use our model to set the view state
            SubHeaderTextView.Text = item.SubHeading;

            // A null status is matched as an empty string, so it falls through to the default
            // branch.
            switch (item.status ?? "")
            {
                case ("BROWSE"):
                    HeaderTextView.SetTextColor(Color.Rgb(0, 0, 0)); // black
                    SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                    // Selected browse rows get a half-transparent yellow (alpha 127 of 255), and
                    // unselected ones get the same light grey as ordinary rows.
                    if (item.selected)
                        view.SetBackgroundColor(Color.Argb(127, 255, 255, 0));
                    else
                        view.SetBackgroundColor(Color.Argb(127, 218, 218, 218));
                    break;
                case ("DATEHEADER"):
                case ("VENUEHEADER"):
                    HeaderTextView.SetTextColor(Color.Rgb(0, 0, 0)); // black
                    SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                    // Date and venue header rows get a faint magenta background at alpha 48.
                    view.SetBackgroundColor(Color.Argb(48, 255, 0, 255));
                    break;
                case ("DISABLED"):
                    HeaderTextView.SetTextColor(Color.Rgb(127, 127, 127)); // grey
                    SubHeaderTextView.SetTextColor(Color.Rgb(127, 127, 127));
                    // Alpha 0 makes the row background fully transparent.
                    view.SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                    break;
                case ("INFO"):
                case ("INFOSHOW"):
                case ("NOLOCATION"):
                case ("FINISHEDSHOWS"):
                case ("APPCALENDAR"):
                    HeaderTextView.SetTextColor(Color.Rgb(192, 0, 0)); // red
                    SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                    view.SetBackgroundColor(Color.Argb(127, 218, 218, 218));
                    break;
                default:
                    // A row whose heading and subheading are both empty acts as a spacer, and only
                    // its background is set.
                    if (item.Heading == "" && item.SubHeading == "") // blank line
                        view.SetBackgroundColor(Color.Argb(48, 218, 218, 218));
                    else if (item.status == "MORERECOMMENDATIONS")
                    {
                        HeaderTextView.SetTextColor(Color.Rgb(0, 0, 0)); // black
                        SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                        view.SetBackgroundColor(Color.Argb(192, 255, 255, 0));
                    }
                    else if (item.status == "ADDALLRECOMMENDATIONSTOWISHLIST")
                    {
                        HeaderTextView.SetTextColor(Color.Rgb(0, 0, 0)); // black
                        SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                        view.SetBackgroundColor(Color.Argb(192, 255, 64, 64));
                    }
                    else if ((item.status ?? "").Contains("OVERLAP"))
                    {
                        HeaderTextView.SetTextColor(Color.Rgb(128, 0, 0)); // dark red
                        SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                        view.SetBackgroundColor(Color.Argb(192, 255, 255, 0));
                    }
                    else
                    {
                        // Every other status gets the standard black-on-grey row.
                        HeaderTextView.SetTextColor(Color.Rgb(0, 0, 0)); // black
                        SubHeaderTextView.SetTextColor(Color.Rgb(0, 0, 96));
                        view.SetBackgroundColor(Color.Argb(127, 218, 218, 218));
                    }
                    break;
            }
            return view;
        }
    }
}
