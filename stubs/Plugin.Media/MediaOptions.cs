// Stand-in for Plugin.Media: the options the app gives the camera and the gallery.
using System;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear
    }

    /// <summary>
    /// The app casts its configured resize rate 0..5 to this enum, so the order matters.
    /// </summary>
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public enum VideoQuality
    {
        Medium
    }

    public class StoreMediaOptions
    {
        /// <summary>
        /// The folder, under the camera's own storage, that a capture is saved in.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// The file name a capture is saved under.
        /// </summary>
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public bool SaveToAlbum { get; set; }

        public bool RotateImage { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; }

        public TimeSpan DesiredLength { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public bool RotateImage { get; set; }
    }
}
