/*
 * Declares an Entry subclass whose constructor adds nothing beyond the base.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class EntryNumeric : Entry
    {
        public EntryNumeric()
        {
        }
    }
}
