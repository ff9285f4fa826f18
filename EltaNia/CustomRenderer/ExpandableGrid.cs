/*
 * Builds a collapsible section from a two-row, one-column grid. Row 0 holds a tappable frame with
 * a caption label and a "›" icon, and row 1 holds the Content view. Row 1 starts at height 0, so
 * the content is hidden until the first tap. Each tap on the frame runs LabelClick. It switches
 * row 1 between Auto and 0, sets the content's visibility to match, and rotates the icon to 90 or
 * 0 degrees. The section definition supplies the text and background colors.
 */
using EltaNia.Helpers;
using CalbeVo;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class ExpandableGrid : Grid
    {
        private View content;
        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                // Each assignment adds the view to column 0, row 1, and views added earlier are
                // not removed.
                Children.Add(value, 0, 1);
            }
        }

        private Frame frameContainer;
        private CustomStacklayout stackContainer;
        private Label lblDesc;
        private Label icon;
        /// <summary>
        /// Gives 9 units of space to the left and right of the icon and none above or below.
        /// </summary>
        private static readonly Thickness IconMargin = new Thickness(9, 0);

        /// <summary>
        /// Caption is write-only and sets the label text directly, so it only works after the
        /// constructor has created lblDesc.
        /// </summary>
        public string Caption { set { lblDesc.Text = value; } }

        public ExpandableGrid(SectionUIDefinition section)
        {
            frameContainer = new Frame { Padding = 1, BorderColor = Color.FromHex("#d9d9d9"), HasShadow = true };
            stackContainer = new CustomStacklayout() { GradientOrientation = GradientOrientation.Vertical, Padding = new Thickness(20, 20, 20, 20), Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, };
            lblDesc = new Label { TextColor = Color.Black, FontSize = 20, HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start };
            icon = new Label { Text = "›", Margin = IconMargin, FontSize = 24, HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End };

            // Row 1 uses a fixed height of 0 rather than Auto, which is the state LabelClick
            // treats as collapsed.
            RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = 0 } };
            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } };

            // The label and icon take the section's hex TextColor when it is non-empty, otherwise
            // black.
            lblDesc.TextColor = !string.IsNullOrEmpty(section.TextColor) ? Color.FromHex(section.TextColor) : Color.Black;
            icon.TextColor = !string.IsNullOrEmpty(section.TextColor) ? Color.FromHex(section.TextColor) : Color.Black;
            ObjectCreater.Instance.AddBoldFontFamily(lblDesc);
            stackContainer.BackgroundColor = !string.IsNullOrEmpty(section.BackgroundColor) ? Color.FromHex(section.BackgroundColor) : Color.Default;


            // A white text color on a white background would make the caption unreadable, so both
            // the label and the icon fall back to black.
            if (stackContainer.BackgroundColor == Color.White && lblDesc.TextColor == Color.White)
            {
                lblDesc.TextColor = Color.Black;
                icon.TextColor = Color.Black;
            }

            stackContainer.Children.Add(lblDesc);
            stackContainer.Children.Add(icon);

            frameContainer.Content = stackContainer;
            // The tap is attached to the whole frame, so tapping anywhere on the header toggles
            // the section.
            frameContainer.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(LabelClick) });

            Children.Add(frameContainer, 0, 0);
        }

        private void LabelClick()
        {
            // Auto height means the section is expanded, so this branch collapses it. From the
            // initial fixed height of 0, the first tap takes the else branch: row 1 becomes Auto,
            // Content is shown and the icon rotates to 90°. A second tap returns the row to 0.
            // Content is read here, so it must be set before the header is tapped.
            if (RowDefinitions[1].Height.IsAuto)
            {
                RowDefinitions[1].Height = 0;
                Content.IsVisible = false;
                icon.RotateTo(0, 100);
            }
            else
            {
                RowDefinitions[1].Height = GridLength.Auto;
                Content.IsVisible = true;
                icon.RotateTo(90, 100);
            }
        }
    }
}
