// Stand-in for Android.Webkit.WebView: records the URL it is asked to load; no page is fetched.
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
        }
    }
}
