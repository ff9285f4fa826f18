/*
 * Declares a Frame subclass whose constructor does nothing beyond the base.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {
        }
    }
}
