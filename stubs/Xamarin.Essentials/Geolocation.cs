// Stand-in for Xamarin.Essentials: Geolocation and Location. The GPS answers the position the
// host gave it, or null (no fix) when none was given.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Host input: the position the GPS reports; null means the GPS has no fix.
        /// </summary>
        public static Location CurrentLocation { get; set; }

        public static Task<Location> GetLocationAsync()
        {
            Location current = CurrentLocation;
            return Task.FromResult(current == null ? null : new Location(current.Latitude, current.Longitude));
        }
    }
}
