// Stand-in for Plugin.Geolocator: the phone has a GPS and it is switched on. (The position
// itself comes from Xamarin.Essentials' Geolocation.)
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new PhoneGeolocator();
    }

    internal class PhoneGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable
        {
            get { return true; }
        }

        public bool IsGeolocationEnabled
        {
            get { return true; }
        }
    }
}
