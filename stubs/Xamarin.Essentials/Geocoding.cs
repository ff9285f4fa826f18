// Stand-in for Xamarin.Essentials: Geocoding and Placemark. A look-up of any point answers the
// placemarks the host gave (none when it gave none).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Placemark
    {
        public string CountryName { get; set; }

        public string PostalCode { get; set; }

        public string Locality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }
    }

    public static class Geocoding
    {
        /// <summary>
        /// Host input: the addresses a look-up finds.
        /// </summary>
        public static List<Placemark> Placemarks { get; } = new List<Placemark>();

        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            IEnumerable<Placemark> found;
            lock (Placemarks)
            {
                found = Placemarks.ToList();
            }
            return Task.FromResult(found);
        }
    }
}
