/*
 * Declares a ListView whose constructor always sets Footer to a new FooterListView.
 */
using EltaNia.UIControls;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomListView : ListView
    {
        public CustomListView()
        {
            Footer = new FooterListView();
        }
    }
}
