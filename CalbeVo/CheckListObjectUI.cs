/*
 * Describes one checklist entry by id, label and checked state, with a StyleId built from all
 * three.
 */
namespace CalbeVo
{
    public class CheckListObjectUI
	{
		#region Constructors

		public CheckListObjectUI() { }

		public CheckListObjectUI(long id, string label, bool checkbox)
		{
			Id = id;
			Label = label;
			Checkbox = checkbox;
			// Joins the three values with underscores, so id 7, label "Yes" and true give
			// "7_Yes_True". The parameterless constructor leaves StyleId null.
			StyleId = string.Format("{0}_{1}_{2}", id, label, checkbox);
		}

		#endregion

		#region [ Propietties ]

		public long Id { get; set; }
		public string Label { get; set; }
		public bool Checkbox { get; set; }
		public string StyleId { get; set; }

		#endregion
	}
}
