// Stand-in for Plugin.Media: a photo or video that the camera took or the gallery gave.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Where the file is on the phone.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Opens the file for reading; the caller disposes the stream.
        /// </summary>
        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}
