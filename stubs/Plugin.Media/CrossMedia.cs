// Stand-in for Plugin.Media: the phone's camera and gallery. The camera "takes" and the gallery
// "gives" the files the host names here; null stands for a capture or pick that the user
// cancelled. Like the phone, each capture or pick hands the app a new file of its own (a copy in
// the camera's storage, under the name the app asked for), so the app may move or delete it
// without touching the host's file.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();

        /// <summary>
        /// Host input: the picture the camera takes; null cancels the capture.
        /// </summary>
        public static string CameraPhotoFile { get; set; }

        /// <summary>
        /// Host input: the picture the gallery gives; null cancels the pick.
        /// </summary>
        public static string GalleryPhotoFile { get; set; }

        /// <summary>
        /// Host input: the video the camera records; null cancels the capture.
        /// </summary>
        public static string CameraVideoFile { get; set; }

        /// <summary>
        /// Host input: the video the gallery gives; null cancels the pick.
        /// </summary>
        public static string GalleryVideoFile { get; set; }
    }

    internal class FileMedia : IMedia
    {
        private static readonly string storage = Path.Combine(Path.GetTempPath(), "Plugin.Media");
        private static readonly object copyLock = new object();

        public bool IsCameraAvailable
        {
            get { return true; }
        }

        public bool IsTakePhotoSupported
        {
            get { return true; }
        }

        public bool IsTakeVideoSupported
        {
            get { return true; }
        }

        public bool IsPickVideoSupported
        {
            get { return true; }
        }

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(Capture(CrossMedia.CameraPhotoFile, options, "IMG_{0:yyyyMMdd_HHmmss}.jpg"));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Task.FromResult(Pick(CrossMedia.GalleryPhotoFile));
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return Task.FromResult(Capture(CrossMedia.CameraVideoFile, options, "VID_{0:yyyyMMdd_HHmmss}.mp4"));
        }

        public Task<MediaFile> PickVideoAsync()
        {
            return Task.FromResult(Pick(CrossMedia.GalleryVideoFile));
        }

        private static MediaFile Capture(string source, StoreMediaOptions options, string defaultName)
        {
            if (source == null)
            {
                return null;
            }

            string folder = Path.Combine(storage, "Camera", options?.Directory ?? string.Empty);
            string name = string.IsNullOrWhiteSpace(options?.Name) ? string.Format(defaultName, DateTime.Now) : Path.GetFileName(options.Name);
            return new MediaFile(CopyTo(source, folder, name));
        }

        private static MediaFile Pick(string source)
        {
            if (source == null)
            {
                return null;
            }

            return new MediaFile(CopyTo(source, Path.Combine(storage, "Gallery"), Path.GetFileName(source)));
        }

        /// <summary>
        /// Copies the file into the folder under the name, adding "_1", "_2", ... before the
        /// extension when the name is taken, as the camera does.
        /// </summary>
        private static string CopyTo(string source, string folder, string name)
        {
            lock (copyLock)
            {
                Directory.CreateDirectory(folder);
                string target = Path.Combine(folder, name);
                for (int i = 1; File.Exists(target); i++)
                {
                    target = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(name)}_{i}{Path.GetExtension(name)}");
                }
                File.Copy(source, target);
                return target;
            }
        }
    }
}
