/*
 * Declares a two-value GradientOrientation enum and a StackLayout subclass with plain gradient,
 * stroke, background-image, radius, orientation and shadow properties that nothing here reads.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public enum GradientOrientation { Horizontal, Vertical }

    public class CustomStacklayout : StackLayout
    {
        public Color StartColorGradient { get; set; }
        public Color EndColorGradient { get; set; }
        public Color StrokeColor { get; set; }
        public FileImageSource BackgroundImage { get; set; }
        public float BorderRadius { get; set; }
        public GradientOrientation GradientOrientation { get; set; }
        /// <summary>
        /// StrokeWidth is an int, while BorderRadius and ShadowWidth are floats.
        /// </summary>
        public int StrokeWidth { get; set; }
        public float ShadowWidth { get; set; }
    }
}
