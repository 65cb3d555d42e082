namespace ElteVex
{
    /// <summary>
    /// The app's shared state. MainActivity creates it when the app starts, which sets every
    /// field back to its signed-out value.
    /// </summary>
    public class ThisApp
    {
        public static string token = "";
        public static string username = "";
        public static string email = "";
        public static bool return_to_main_menu = false;
        public static bool auto_checked_logon = false;
        public static bool just_registered = false;
        public static bool changed_from_show = false;
        // -999 marks the phone's location as unknown.
        public static double loc_latitude = -999;
        public static double loc_longitude = -999;
        // -1 means no "shows nearby after this performance" search is waiting.
        public static int perf_autoinc_to_search_after = -1;
        public static int show_autoinc_to_search_after = -1;
        public static double lat_to_search_after = -999;
        public static double lon_to_search_after = -999;

        public ThisApp()
        {
            token = "";
            username = "";
            email = "";
            return_to_main_menu = false;
            auto_checked_logon = false;
            just_registered = false;
            changed_from_show = false;
            loc_latitude = -999;
            loc_longitude = -999;
            perf_autoinc_to_search_after = -1;
            show_autoinc_to_search_after = -1;
            lat_to_search_after = -999;
            lon_to_search_after = -999;
        }
    }
}
