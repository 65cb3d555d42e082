// Stand-in for Android.Provider.CalendarContract and the phone's calendar provider behind it:
// calendars and events tables kept in memory, with inserts, deletes and simple queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Database;

namespace Android.Provider
{
    public static class CalendarContract
    {
        public const string AccountTypeLocal = "LOCAL";
        public const string CallerIsSyncadapter = "caller_is_syncadapter";

        public static class Calendars
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
                public const string Name = "name";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string CalendarColor = "calendar_color";
                public const string OwnerAccount = "ownerAccount";
                public const string Visible = "visible";
                public const string SyncEvents = "sync_events";
            }
        }

        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string Description = "description";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
                public const string EventLocation = "eventLocation";
                public const string EventTimezone = "eventTimezone";
                public const string EventEndTimezone = "eventEndTimezone";
            }
        }
    }

    /// <summary>The tables, by the first segment of the content URI's path.</summary>
    internal static class CalendarProvider
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
        /// <summary>
        /// One counter numbers the rows of both tables, so an id never repeats across calendars and
        /// events, while Android's provider numbers each table on its own.
        /// </summary>
        static long next_id;

        internal static void Reset()
        {
            lock (gate)
            {
                tables.Clear();
                tables["calendars"] = new List<Dictionary<string, object>>();
                tables["events"] = new List<Dictionary<string, object>>();
                next_id = 1;
            }
        }

        static List<Dictionary<string, object>> Table(Android.Net.Uri uri)
        {
            // Only the first path segment picks the table. An id after it, as in "/events/5", is
            // ignored, so a delete or query reaches every matching row, while Android acts on that
            // one row.
            return tables[uri.Path.Trim('/').Split('/')[0]];
        }

        internal static Android.Net.Uri Insert(Android.Net.Uri uri, Dictionary<string, object> values)
        {
            lock (gate)
            {
                var row = new Dictionary<string, object> { { "_id", next_id++ } };
                foreach (var kv in values)
                    row[kv.Key] = kv.Value;
                Table(uri).Add(row);
                return Android.Net.Uri.Parse("content://com.android.calendar/" + uri.Path.Trim('/').Split('/')[0] + "/" + row["_id"]);
            }
        }

        internal static int Delete(Android.Net.Uri uri, string where, string[] args)
        {
            lock (gate)
                return Table(uri).RemoveAll(row => Matches(row, where, args));
        }

        /// <summary>A selection of the form "column=value" or "column=?" (the first argument), or none.</summary>
        static bool Matches(Dictionary<string, object> row, string selection, string[] args)
        {
            if (string.IsNullOrEmpty(selection)) return true;
            // Only a single equality is understood, with values compared as invariant-culture
            // text, so a stored 5L matches "5". Android takes any SQL WHERE clause.
            string[] parts = selection.Split('=');
            string column = parts[0].Trim(), value = parts[1].Trim();
            if (value == "?") value = args[0];
            object v;
            return row.TryGetValue(column, out v) && Text(v) == value;
        }

        static string Text(object v)
        {
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Sort order "column ASC" or none.</summary>
        internal static ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] args, string sortOrder)
        {
            lock (gate)
            {
                var rows = Table(uri).Where(r => Matches(r, selection, args)).ToList();
                if (!string.IsNullOrEmpty(sortOrder))
                {
                    // Only the column name is used, so the order is always ascending, even for
                    // "DESC", which Android honours.
                    string column = sortOrder.Split(' ')[0];
                    rows = rows.OrderBy(r => r.ContainsKey(column) ? r[column] : null).ToList();
                }
                var result = new List<object[]>();
                foreach (var r in rows)
                    result.Add(projection.Select(c => r.ContainsKey(c) ? r[c] : null).ToArray());
                return new MatrixCursor(result);
            }
        }

        /// <summary>Every row of both tables, one a line.</summary>
        internal static string Print()
        {
            var sb = new StringBuilder();
            lock (gate)
            {
                foreach (string name in new[] { "calendars", "events" })
                {
                    sb.AppendLine(name + ": " + tables[name].Count);
                    foreach (var row in tables[name])
                        sb.AppendLine("  " + string.Join(" | ", row.Select(kv => kv.Key + "=" + Text(kv.Value))));
                }
            }
            return sb.ToString().TrimEnd('\n', '\r');
        }
    }
}
