/*
 * Groups the limits and settings for an app: content and media counts, timeouts, image compression
 * and resize rates, the maximum blob size, icon URLs, the list of save states and a nested
 * AppSettings. The copy constructor builds a new AppSettings and a new ListState list, so adding
 * to or removing from the copy's lists leaves the source's lists unchanged.
 */
using System.Collections.Generic;

namespace CalbeVo
{
	public class AppConfiguration
	{
		#region Constructors

		/// <summary>
		/// Settings and ListState start non-null, and every number starts at zero.
		/// </summary>
		public AppConfiguration() 
		{
			Settings = new AppSettings();
			ListState = new List<UserAppSaveState>();
		}

		/// <summary>
		/// this() runs first, and its Settings and ListState are then replaced. The new ListState
		/// holds the same UserAppSaveState instances as the source. A null Settings or ListState on
		/// the source makes the copy throw.
		/// </summary>
		public AppConfiguration(AppConfiguration appConfiguration) : this()
		{
			Settings = new AppSettings(appConfiguration.Settings);
			TopNumberContentToView = appConfiguration.TopNumberContentToView;
			MaxSecondsAudio = appConfiguration.MaxSecondsAudio;
			NumMaxAudio = appConfiguration.NumMaxAudio;
			NumMaxPhoto = appConfiguration.NumMaxPhoto;
			NumMaxVideo = appConfiguration.NumMaxVideo;
			MaxUserApp = appConfiguration.MaxUserApp;
			MaxLimitDict = appConfiguration.MaxLimitDict;
			TimeoutPluginMethod = appConfiguration.TimeoutPluginMethod;
			TimeoutExecuteMethod = appConfiguration.TimeoutExecuteMethod;
			MaxDevApp = appConfiguration.MaxDevApp;
			ImageCompressionRate = appConfiguration.ImageCompressionRate;
			ImageResizeRate = appConfiguration.ImageResizeRate;
			MaxSizeBlob = appConfiguration.MaxSizeBlob;
			ListState = new List<UserAppSaveState>(appConfiguration.ListState);
			UrlIconApp = appConfiguration.UrlIconApp;
			UrlIconSave = appConfiguration.UrlIconSave;
			UrlIconClose = appConfiguration.UrlIconClose;
		}

		#endregion

		#region [ Properties ]

		public AppSettings Settings { get; set; }
		public int TopNumberContentToView { get; set; }
		public int MaxSecondsAudio { get; set; }
		public List<UserAppSaveState> ListState { get; set; }
		public int NumMaxAudio { get; set; }
		public int NumMaxPhoto { get; set; }
		public int NumMaxVideo { get; set; }
		public int MaxUserApp { get; set; }
		public int MaxLimitDict { get; set; }
		public int TimeoutPluginMethod { get; set; }
		public int TimeoutExecuteMethod { get; set; }
		public int MaxDevApp { get; set; }
		public int ImageCompressionRate { get; set; }
		public int ImageResizeRate { get; set; }
		public double MaxSizeBlob { get; set; }
		public string UrlIconApp { get; set; }
		public string UrlIconSave { get; set; }
		public string UrlIconClose { get; set; }
		#endregion

	}
}
