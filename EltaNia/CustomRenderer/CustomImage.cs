/*
 * Declares the ClipType enum and an Image subclass with plain outline, shadow, clip shape, stroke
 * and corner-radius properties that nothing here reads.
 */
using EltaNia.Popup;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public enum ClipType { Circle, RoundRectangle };

    public class CustomImage : Image
    {
        public Color OutlineColor { get; set; }
        public Color ShadowColor { get; set; }
        public ClipType ClipType { get; set; }
        public int StrokeWidth { get; set; }
        public bool HasShadow { get; set; }
        public float ShadowWidth { get; set; }
        /// <summary>
        /// RectRadius sits beside ClipType, which offers Circle and RoundRectangle.
        /// </summary>
        public float RectRadius { get; set; }
    }
}
