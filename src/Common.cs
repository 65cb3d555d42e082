using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

using ElteVex.FringeSVC;

namespace ElteVex
{
    /// <summary>
    /// Helpers shared by the screens: stored logon details, error messages, dates and the text
    /// shown for shows and performances.
    /// </summary>
    public class Common
    {
        public async Task<string> GetLogonDetails(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch
            {
                return "";
            }
        }

        public void StoreLogonDetails(string key, string value)
        {
            SecureStorage.SetAsync(key, value);
        }

        public void RemoveLogonDetails()
        {
            SecureStorage.RemoveAll();
        }

        /// <summary>
        /// Posts to the UI thread, so it can be called from a pool thread.
        /// </summary>
        public void ShowError(Activity activity, string title = "", string message = "")
        {
            activity.RunOnUiThread(() =>
            {
                var alert = new AlertDialog.Builder(activity);
                alert.SetTitle(title == "" ? "Error" : title);
                alert.SetMessage(message == "" ? "SyvaTec could not reach the Fringe service. Please check your connection and try again." : message);
                alert.SetPositiveButton("OK", (sender, e) => { });
                alert.Show();
            });
        }

        public CultureInfo GetCulture()
        {
            return new CultureInfo("en-GB");
        }

        /// <summary>
        /// Returns true when an advert was shown, in which case the caller does not load its
        /// screen this time.
        /// </summary>
        public bool PossibleShowAdvert(Activity activity, string place, double width, double height)
        {
            return Adverts.AdvertService.ShowIfDue(activity, place, width, height);
        }

        /// <summary>
        /// The server no longer knows the session: signs out and unwinds to the main menu. Runs on
        /// the UI thread.
        /// </summary>
        public void HandleLoggedOffByServer(Activity activity, ProgressBar progressBar)
        {
            ThisApp.token = "";
            ThisApp.username = "";
            ThisApp.email = "";
            ThisApp.return_to_main_menu = true;
            if (progressBar != null)
                progressBar.Visibility = ViewStates.Gone;
            Toast.MakeText(activity, "You have been logged off by the server, please log on again.", ToastLength.Long).Show();
            activity.Finish();
        }

        /// <summary>
        /// One line about the show's performances in the festival, for example "12 performances,
        /// Fri 07/08 to Sun 30/08, at 19:30".
        /// </summary>
        public string GetPerformanceInfoString(string show_autoinc)
        {
            FringeService2020 fs = new FringeService2020();
            string token = ThisApp.token;
            if (token == "") token = "YOUR_GUEST_TOKEN";
            var perfs = fs.GetPerformancesForShow(token, show_autoinc, new DateTime(2020, 8, 1), new DateTime(2020, 8, 31).AddHours(30), false, -999, -999);
            if (perfs.Length == 0)
                return "No performances";
            var starts = perfs.Select(p => Convert.ToDateTime(p.start, GetCulture())).OrderBy(d => d).ToList();
            var times = starts.Select(d => d.ToString("HH:mm")).Distinct().ToList();
            return perfs.Length + (perfs.Length == 1 ? " performance, " : " performances, ") + starts.First().AddHours(-6).ToString("ddd dd/MM")
                + (perfs.Length == 1 ? "" : " to " + starts.Last().AddHours(-6).ToString("ddd dd/MM"))
                + (times.Count == 1 ? ", at " + times[0] : ", at various times");
        }

        public string RemoveHTMLTags(string text)
        {
            string breaks = Regex.Replace(text ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(breaks, "<[^>]*>", "")).Trim();
        }

        public string RestrictToChars(string text, int n)
        {
            if (text == null) return "";
            return text.Length <= n ? text : text.Substring(0, n) + "...";
        }

        /// <summary>
        /// A schedule item is shown greyed out when its performance was deleted or its show was
        /// cancelled or deleted.
        /// </summary>
        public bool ShouldDisableResult(CalcScheduleItem item)
        {
            string show_status = (item.show_status ?? "").ToUpper();
            return item.is_performance_deleted || show_status == "CANCELLED" || show_status == "DELETED";
        }

        /// <summary>
        /// Days end at 06:00, so a performance at 01:30 on the 10th is listed under the 9th, marked
        /// with "*"; note and example are then filled to explain the mark.
        /// </summary>
        public string GetDDMMDisplayDate(DateTime dte, ref string note, ref string example)
        {
            DateTime listed = dte.AddHours(-6);
            if (listed.Date == dte.Date)
                return listed.ToString("dd/MM");
            note = "* takes place in the early hours of the next morning";
            example = "e.g. " + listed.ToString("dd/MM") + "* " + dte.ToString("HH:mm") + " is at " + dte.ToString("HH:mm") + " on " + dte.ToString("dd/MM");
            return listed.ToString("dd/MM") + "*";
        }
    }
}
