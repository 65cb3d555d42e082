// Stand-in for Android.Content: contexts, intents and the content resolver (over the phone's calendar provider).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Context ApplicationContext { get { return Android.App.Application.Instance; } }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Res.Resources Resources { get; } = new Res.Resources();

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only "input_method" gives a service in this stub, and any other name gives null,
            // whereas Android returns a system service for each of its known names, such as
            // "location" or "window".
            return name == InputMethodService ? new Views.InputMethods.InputMethodManager() : null;
        }
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// This stub returns the wrapper itself, unlike Android's ContextWrapper, whose BaseContext
        /// is the separate context it wraps.
        /// </summary>
        public Context BaseContext { get { return this; } }
    }

    public class Intent : Java.Lang.Object
    {
        internal readonly Type ActivityType;

        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        /// <summary>Null until something is put in, as on a phone.</summary>
        public Bundle Extras { get; private set; }

        public Intent PutStringArrayListExtra(string name, IList<string> value)
        {
            if (Extras == null) Extras = new Bundle();
            Extras.PutStringArrayList(name, value);
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Put(string key, string value) { Values[key] = value; }
        public void Put(string key, int value) { Values[key] = value; }
        public void Put(string key, long value) { Values[key] = value; }
        public void Put(string key, bool value) { Values[key] = value ? 1 : 0; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            // Every URI goes to the calendar provider here, whereas Android picks the provider by
            // the URI's authority.
            return Android.Provider.CalendarProvider.Insert(url, values.Values);
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            return Android.Provider.CalendarProvider.Delete(url, where, selectionArgs);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}
