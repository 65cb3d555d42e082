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
            string name = uri.Path.Trim('/').Split('/')[0];
            List<Dictionary<string, object>> table;
            if (!tables.TryGetValue(name, out table))
                throw new ArgumentException("Unknown URI " + uri);
            return table;
        }

        internal static Android.Net.Uri Insert(Android.Net.Uri uri, Dictionary<string, object> values)
        {
            lock (gate)
            {
                var row = new Dictionary<string, object> { { "_id", next_id++ } };
                foreach (var kv in values)
                    if (kv.Key != "_id") row[kv.Key] = kv.Value;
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
            string[] parts = selection.Split('=');
            string column = parts[0].Trim(), value = parts[1].Trim();
            if (value == "?") value = args[0];
            object v;
            return row.TryGetValue(column, out v) && Text(v) == value;
        }

        static string Text(object v)
        {
            return v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Sort order "column ASC" or "column DESC", numbers compared as numbers.</summary>
        internal static ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] args, string sortOrder)
        {
            lock (gate)
            {
                var rows = Table(uri).Where(r => Matches(r, selection, args)).ToList();
                if (!string.IsNullOrEmpty(sortOrder))
                {
                    string[] parts = sortOrder.Trim().Split(' ');
                    Comparison<Dictionary<string, object>> cmp = (a, b) => Compare(a.ContainsKey(parts[0]) ? a[parts[0]] : null, b.ContainsKey(parts[0]) ? b[parts[0]] : null);
                    rows = rows.OrderBy(r => r, Comparer<Dictionary<string, object>>.Create(cmp)).ToList();
                    if (parts.Length > 1 && parts[1].ToUpper() == "DESC") rows.Reverse();
                }
                var result = new List<object[]>();
                foreach (var r in rows)
                {
                    string[] cols = projection ?? r.Keys.ToArray();
                    result.Add(cols.Select(c => r.ContainsKey(c) ? r[c] : null).ToArray());
                }
                return new MatrixCursor(result);
            }
        }

        static int Compare(object a, object b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            double x, y;
            if (double.TryParse(Text(a), out x) && double.TryParse(Text(b), out y)) return x.CompareTo(y);
            return string.CompareOrdinal(Text(a), Text(b));
        }

        /// <summary>Every row of both tables, one a line; times in milliseconds also shown in UTC.</summary>
        internal static string Print()
        {
            var sb = new StringBuilder();
            lock (gate)
            {
                foreach (string name in new[] { "calendars", "events" })
                {
                    sb.AppendLine(name + ": " + tables[name].Count);
                    foreach (var row in tables[name])
                        sb.AppendLine("  " + string.Join(" | ", row.Select(kv => kv.Key + "=" + Show(kv.Key, kv.Value))));
                }
            }
            return sb.ToString().TrimEnd('\n', '\r');
        }

        static string Show(string column, object value)
        {
            if ((column == "dtstart" || column == "dtend") && value is long)
                return value + " (" + new DateTime(1970, 1, 1).AddMilliseconds((long)value).ToString("yyyy-MM-dd HH:mm:ss") + " UTC)";
            return Text(value);
        }
    }
}
