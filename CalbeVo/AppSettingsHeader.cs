/*
 * Holds one header as a name and a value.
 */
namespace CalbeVo
{
	public class AppSettingsHeader
	{
		#region Constructors

		public AppSettingsHeader() { }

		#endregion

		#region [ Properties ]

		public string Name { get; set; }
		public string Value { get; set; }

		#endregion
	}
}
