using System;

namespace CalbeVo
{
    /// <summary>
    /// Classe che rappresenta l'uri
    /// </summary>
    public class UriObject
    {
        public UriObject()
        {
            // The default timestamp is DateTime.MinValue, not null.
            this.Timestamp = new DateTime();
        }

        /// <summary>
        /// Sets every field; a null timestamp here does replace the default.
        /// </summary>
        public UriObject(string uri, DateTime? timestamp, string desc, bool isOnline)
            : this()
        {
            this.Uri = uri;
            this.Timestamp = timestamp;
            this.Description = desc;
            IsOnline = isOnline;
        }

        public string Uri { get; set; }

        public DateTime? Timestamp { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Se false è offline, se true online
        /// </summary>
        public bool IsOnline { get; set; }
    }
}
