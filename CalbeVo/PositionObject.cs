/*
 * Stores a latitude, longitude and timestamp as one position; the parameterless constructor leaves
 * both coordinates at 0 and the time at DateTime.MinValue.
 */
using System;

namespace CalbeVo
{
    public class PositionObject
    {
        public PositionObject()
        {
            Timestamp = new DateTime();
        }

        public PositionObject(double latitude, double longitude, DateTime timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
