/*
 * Holds a media entry: a path, an online flag, a timestamp and a description, all settable after
 * construction.
 */
using System;

namespace EltaNia.Model
{
    public class LocalMedia
    {
        public LocalMedia()
        {
        }

        /// <summary>
        /// Stores the arguments as given without checks, so a null path or description stays null.
        /// </summary>
        public LocalMedia(string path, bool isOnline, DateTime timestamp, string description) : this()
        {
            Path = path;
            IsOnline = isOnline;
            Timestamp = timestamp;
            Description = description;
        }

        public string Path { get; set; }
        public bool IsOnline { get; set; }
        public DateTime Timestamp { get; set; }
        public string Description { get; set; }
    }
}
