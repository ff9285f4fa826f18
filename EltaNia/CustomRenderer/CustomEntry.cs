/*
 * Declares an Entry subclass with plain stroke width, color, radius and shadow-width properties
 * and an empty constructor.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomEntry : Entry
    {
        public int StrokeWidth { get; set; }
        public Color StrokeColor { get; set; }
        public float StrokeRadius { get; set; }
        public float StrokeShadowWidth { get; set; }
        /// <summary>
        /// The constructor does nothing beyond the base Entry constructor.
        /// </summary>
        public CustomEntry()
        {
        }
    }
}
