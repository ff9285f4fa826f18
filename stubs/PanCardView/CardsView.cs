// Stand-in for the PanCardView package: the carousel that shows one item of a list at a time. There
// is no swiping here: the view shows the first item of ItemsSource, built from ItemTemplate with the
// item as its binding context, and raises ItemAppearing for it, as the carousel does when it shows a
// card.
using System;
using System.Collections;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : ContentView
    {
        private IList itemsSource;
        private DataTemplate itemTemplate;

        public event Action<CardsView, ItemAppearingEventArgs> ItemAppearing;

        public IList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                ShowFirstItem();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                ShowFirstItem();
            }
        }

        private void ShowFirstItem()
        {
            if (itemsSource == null || itemsSource.Count == 0)
            {
                Content = null;
                return;
            }

            object item = itemsSource[0];
            View card = null;
            if (itemTemplate != null)
            {
                DataTemplate template = itemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, this)
                    : itemTemplate;
                card = template.CreateContent() as View;
            }
            if (card != null)
            {
                card.BindingContext = item;
            }
            Content = card;

            ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(item));
        }
    }
}
