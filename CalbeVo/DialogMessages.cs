/*
 * Holds the four strings for a confirmation dialog: title, text, and the confirm and cancel button
 * labels.
 */
namespace CalbeVo
{
    public class DialogMessages
    {
        #region Constructors

        public DialogMessages() { }

        /// <summary>
        /// Copies the four strings. A null dialog throws. BaseUIObject calls this only when its
        /// source dialog is non-null.
        /// </summary>
        public DialogMessages(DialogMessages dialog) : this()
        {
            Title = dialog.Title;
            Text = dialog.Text;
            ConfirmButton = dialog.ConfirmButton;
            CancelButton = dialog.CancelButton;
        }

        /// <summary>
        /// Stores each string as passed, with no null checks.
        /// </summary>
        public DialogMessages(string title, string text, string confirmButton, string cancelButton) : this()
		{
			Title = title;
			Text = text;
			ConfirmButton = confirmButton;
			CancelButton = cancelButton;
		}
		#endregion

		#region [ Propietties ]

		public string Title { get; set; }
		public string Text { get; set; }
		public string ConfirmButton { get; set; }
		public string CancelButton { get; set; }

		#endregion
	}
}
