/*
 * Groups a content stream with its file path and description; the constructor stores the arguments
 * without checks.
 */
using System.IO;

namespace EltaNia.Model
{
    public class PhotoVideoToSend
    {
        public PhotoVideoToSend()
        {            
        }

        public PhotoVideoToSend(Stream stream, string filePath, string description) : this()
        {
            this.Stream = stream;
            this.FilePath = filePath;
            this.Description = description;
        }

        /// <summary>
        /// The stream is only referenced here; this class neither opens nor disposes it.
        /// </summary>
        public Stream Stream { get; set; }
        public string FilePath { get; set; }
        public string Description { get; set; }        
    }
}
