/*
 * Holds an app's outbound send settings: a SendData value, a list of name/value headers and an
 * endpoint string.
 */
using System.Collections.Generic;

namespace CalbeVo
{
	public class AppSettings
	{
		#region Constructors

		public AppSettings() 
		{
			Headers = new List<AppSettingsHeader>();
		}

		/// <summary>
		/// Headers becomes a new list, but it holds the same AppSettingsHeader instances, so
		/// editing a header's Name or Value shows in both. A null Headers throws.
		/// </summary>
		public AppSettings(AppSettings settings) : this()
		{
			SendData = settings.SendData;
			Headers = new List<AppSettingsHeader>(settings.Headers);
			Endpoint = settings.Endpoint;
		}

		#endregion

		#region [ Properties ]

		public AppSettingsSendData SendData { get; set; }
		public List<AppSettingsHeader> Headers { get; set; }
		public string Endpoint { get; set; }

		#endregion

	}
}
