// Stand-in for Xamarin.Essentials: Map, which opens the phone's map app at a point. Each point the
// app asks for is kept in Opened.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        /// <summary>
        /// Record: every point the app opened in the map, with the pin name it gave.
        /// </summary>
        public static List<(double Latitude, double Longitude, string Name)> Opened { get; } = new List<(double Latitude, double Longitude, string Name)>();

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            lock (Opened)
            {
                Opened.Add((latitude, longitude, options?.Name));
            }
            return Task.CompletedTask;
        }
    }
}
