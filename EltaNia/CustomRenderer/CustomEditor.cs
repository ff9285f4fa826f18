/*
 * Declares an Editor subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomEditor : Editor
    {
    }
}
