// Stand-in for the advert service that the app asks before a screen loads. It never has an
// advert due, so no advert is ever shown and the screen always loads.
namespace Adverts
{
    public static class AdvertService
    {
        /// <summary>Shows an advert for the place when one is due; returns whether it did.</summary>
        public static bool ShowIfDue(Android.App.Activity activity, string place, double width, double height)
        {
            return false;
        }
    }
}
