/*
 * Holds an audio stream with its URL, duration, timestamp, description and online flag, set
 * through the properties or all at once by the six-argument constructor.
 */
using System;
using System.IO;

namespace EltaNia.Model
{
    public class AudioStream
    {
        public AudioStream()
        {
            this.Stream = null;
        }

        /// <summary>
        /// Runs the parameterless constructor first, which sets Stream to null, then assigns every
        /// property from the arguments.
        /// </summary>
        public AudioStream(string url, Stream stream, double duration, DateTime timestamp, string description, bool isOnline) : this()
        {
            Url = url;
            Stream = stream;
            Duration = duration;
            Timestamp = timestamp;
            Description = description;
            IsOnline = isOnline;
        }

        public string Url { get; set; }
        public Stream Stream { get; set; }
        public double Duration { get; set; }
        public DateTime Timestamp { get; set; }
        public string Description { get; set; }
        public bool IsOnline { get; set; }
    }
}
