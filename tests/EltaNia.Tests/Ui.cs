using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace EltaNia.Tests
{
    /// <summary>
    /// What a user does on a page: find a control, type, tap.
    /// </summary>
    public static class Ui
    {
        public static T Named<T>(Element page, string name) where T : Element
        {
            return page.FindByName<T>(name);
        }

        /// <summary>
        /// A control of a page whose layout is built in code, where names are fields only.
        /// </summary>
        public static T Field<T>(object page, string name)
        {
            return (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (Element descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        public static Label Label(Element page, string text)
        {
            return Descendants(page).OfType<Label>().First(x => x.Text == text);
        }

        /// <summary>
        /// A tap reaches the nearest view, from this one up, that listens for taps.
        /// </summary>
        public static void Tap(View view)
        {
            for (Element element = view; element != null; element = element.Parent)
            {
                if (element is View target && target.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(target);
                    return;
                }
            }
        }
    }
}
