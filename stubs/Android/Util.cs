// Stand-in for Android.Util: the phone's screen size.
namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get { return 1080; } }
        public int HeightPixels { get { return 1920; } }
    }
}
