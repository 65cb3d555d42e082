// Stand-in for Google Play services: availability (always there), the fused location provider
// (the last location is the one the console phone's "location" command set), and Google Maps
// (a map records its markers and camera).
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            // This stub answers Success for every context, whereas Play services checks whether it
            // is installed and up to date on the device.
            return ConnectionResult.Success;
        }

        public bool IsUserResolvableError(int errorCode)
        {
            return false;
        }

        public string GetErrorString(int errorCode)
        {
            // Only Success has a name here, while Play services gives a distinct name for each of
            // its error codes.
            return errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE";
        }
    }
}

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context)
        {
            return new FusedLocationProviderClient();
        }
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        /// <summary>Null until the phone has a location.</summary>
        public Task<Android.Locations.Location> GetLastLocationAsync()
        {
            return Task.FromResult(Phone.Device.LastLocation);
        }

        /// <summary>Every later location goes to the callback on the UI thread.</summary>
        public Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Android.OS.Looper looper)
        {
            // The request and looper arguments go unused here, while Play services uses the
            // request's interval and priority and delivers updates on the given looper's thread.
            lock (Phone.Device.LocationCallbacks)
                if (!Phone.Device.LocationCallbacks.Contains(callback)) Phone.Device.LocationCallbacks.Add(callback);
            return Task.CompletedTask;
        }
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        // Locations come only from the console phone, so how often to ask is not kept.
        public LocationRequest SetPriority(int priority) { return this; }
        public LocationRequest SetInterval(long millis) { return this; }
        public LocationRequest SetFastestInterval(long millis) { return this; }
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result) { }
    }

    public class LocationResult : Java.Lang.Object
    {
        public Android.Locations.Location LastLocation { get; internal set; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapFragment : Android.App.Fragment
    {
        internal readonly GoogleMap Map = new GoogleMap();

        /// <summary>The map is ready straight away: the callback runs next on the UI thread.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Phone.Device.Post(() => callback.OnMapReady(Map));
        }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Marker> Markers = new List<Marker>();
        internal CameraUpdate Camera;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker { Position = options.Position, Title = options.Title, Snippet = options.Snippet };
            Markers.Add(marker);
            return marker;
        }

        public void MoveCamera(CameraUpdate update)
        {
            Camera = update;
        }
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
        internal float Zoom;
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate { Target = latLng, Zoom = zoom };
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        public LatLng Position { get; internal set; }
        public string Title { get; internal set; }
        public string Snippet { get; internal set; }
    }
}
