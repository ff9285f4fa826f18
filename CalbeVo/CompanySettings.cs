/*
 * Holds per-company demo limits: how many demo apps, how many saves, a file size and whether to
 * show the address.
 */
namespace CalbeVo
{
    public class CompanySettings
	{
		#region Constructors

		public CompanySettings()
		{

		}

		/// <summary>
		/// Stores the values as given, with no range checks.
		/// </summary>
		public CompanySettings(int amountDemoApp, int numSaveDemo, double fileSizeDemo, bool showAddress)
		{
			AmountDemoApp = amountDemoApp;
			NumSaveDemo = numSaveDemo;
			FileSizeDemo = fileSizeDemo;
			ShowAddress = showAddress;
		}

		#endregion

		#region [ Proprieties ]

		public int AmountDemoApp { get; set; }
		public int NumSaveDemo { get; set; }
		public double FileSizeDemo { get; set; }
		public bool ShowAddress { get; set; }

		#endregion
	}
}
