/*
 * Holds the four colour strings for an app's look: background, text, button background and button
 * text.
 */
using System;

namespace CalbeVo
{
    public class AppStyleColor
    {
        #region Constructors

        public AppStyleColor() { }

        /// <summary>
        /// Stores each string as passed. No format or null check is applied.
        /// </summary>
        public AppStyleColor(String backgroundColor, String textColor, String buttonBackgroundColor, string buttonTextColor)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            ButtonBackgroundColor = buttonBackgroundColor;
            ButtonTextColor = buttonTextColor;
        }

        /// <summary>
        /// Copies the four strings one by one. Strings are immutable, so later changes to either
        /// instance do not affect the other. A null source throws.
        /// </summary>
        public AppStyleColor(AppStyleColor style) : this()
        {
            BackgroundColor = style.BackgroundColor;
            TextColor = style.TextColor;
            ButtonBackgroundColor = style.ButtonBackgroundColor;
            ButtonTextColor = style.ButtonTextColor;
        }

        #endregion

        #region [ Proprieties ]

        public String BackgroundColor { get; set; }
        public String TextColor { get; set; }
        public String ButtonBackgroundColor { get; set; }
        public String ButtonTextColor { get; set; }

        #endregion
    }
}
