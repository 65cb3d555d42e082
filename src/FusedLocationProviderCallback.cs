using Android.Gms.Location;

namespace ElteVex
{
    /// <summary>
    /// Keeps the shared location up to date while MainActivity has location updates registered.
    /// </summary>
    public class FusedLocationProviderCallback : LocationCallback
    {
        readonly MainActivity activity;

        public FusedLocationProviderCallback(MainActivity activity)
        {
            this.activity = activity;
        }

        public override void OnLocationResult(LocationResult result)
        {
            if (result.LastLocation != null)
            {
                ThisApp.loc_latitude = result.LastLocation.Latitude;
                ThisApp.loc_longitude = result.LastLocation.Longitude;
            }
        }
    }
}
