/*
 * Describes a photo or video by an Image string, a description and an online flag, and derives
 * display values from them: an ImageSource, a file name and whether deletion is allowed. An
 * optional Stream can carry the content alongside.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace EltaNia.Model
{
    public class PhotoVideo
    {
        public PhotoVideo()
        {
        }

        public PhotoVideo(string image, bool isFromAzure, string description, bool isOnline, Stream stream = null) : this()
        {
            Image = image;
            IsFromAzure = isFromAzure;
            Description = description;
            IsOnline = isOnline;
            Stream = stream;
        }

        public string Image { get; set; }
        public bool IsFromAzure { get; set; }
        public string Description { get; set; }
        public bool IsOnline { get; set; }

        /// <summary>
        /// Only entries that are not online can be deleted.
        /// </summary>
        public bool CanDelete { get { return !IsOnline; } }       
        /// <summary>
        /// Builds a new ImageSource on every read rather than caching one.
        /// </summary>
        public ImageSource ImageSource {
            get
            {
                // A null or empty Image yields null instead of a source.
                if (String.IsNullOrEmpty(Image))
                    return null;

                // When IsFromAzure is true, Image must be an absolute URI or new Uri throws;
                // otherwise it is read as a local file path.
                if (IsFromAzure)
                    return ImageSource.FromUri(new Uri(Image));
                else
                    return ImageSource.FromFile(Image);
            }           
        }

        /// <summary>
        /// Uses System.IO.Path, not a property; for example "a/b/c.jpg" gives "c.jpg", and a null
        /// Image gives null.
        /// </summary>
        public string FileName { get { return Path.GetFileName(Image); } }

        public Stream Stream { get; set; }

    }
}
