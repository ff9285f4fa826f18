/*
 * Pairs a SectionUIDefinition with an id and a description.
 */
namespace CalbeVo
{
	public class CloneSection
	{
		#region Constructors

		public CloneSection() { }

		/// <summary>
		/// Keeps the given section reference, so changes to it show through Item.
		/// </summary>
		public CloneSection(long id, string description, SectionUIDefinition item) : this()
		{
			Id = id;
			Description = description;
			Item = item;
		}

		#endregion

		#region [ Properties ]

		public long Id { get; set; }
		public string Description { get; set; }
		public SectionUIDefinition Item { get; set; }

		#endregion
	}
}
