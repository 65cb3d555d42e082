// Stand-in for the Android Support v4 library: permission checks and requests, and CursorLoader
// (a query on the phone's calendar provider).
using Android.App;
using Android.Content;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            return Phone.Device.IsGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
        }
    }

    public class CursorLoader : Java.Lang.Object
    {
        readonly Android.Net.Uri uri;
        readonly string[] projection, selectionArgs;
        readonly string selection, sortOrder;

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            this.uri = uri;
            this.projection = projection;
            this.selection = selection;
            this.selectionArgs = selectionArgs;
            this.sortOrder = sortOrder;
        }

        public Java.Lang.Object LoadInBackground()
        {
            return (Java.Lang.Object)Android.Provider.CalendarProvider.Query(uri, projection, selection, selectionArgs, sortOrder);
        }
    }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        /// <summary>The user taps Allow for every permission asked.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Phone.Device.RequestPermissions(activity, permissions, requestCode);
        }

        /// <summary>False: the user has never turned a request down.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return false;
        }
    }
}
