/*
 * Describes one custom action button: an id, its text, three colour strings and a list of actions.
 */
using System.Collections.Generic;

namespace CalbeVo
{
    public class CustomAction
    {
        /// <summary>
        /// ListActions stays null until it is set.
        /// </summary>
        public CustomAction()
        {

        }
        
        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show here.
        /// </summary>
        public CustomAction(int id, string text, string primaryColor, string secondaryColor, string ternaryColor, List<Action> listActions) : this()
        {
            Id = id;
            Text = text;
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
            TernaryColor = ternaryColor;
            ListActions = listActions;
        }

        public int Id { get; set; }
        public string Text { get; set; }
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }
        public string TernaryColor { get; set; }
        public List<Action> ListActions { get; set; }
    }
}
