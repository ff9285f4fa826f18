// Stand-in for the PanCardView package: what the carousel says when it shows an item.
namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        internal ItemAppearingEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
