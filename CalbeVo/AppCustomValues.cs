/*
 * Stores one custom value entry of an app as it is persisted, with its dictionary kept as a single
 * string. AppCustomValuesReturn parses that string into a list.
 */
using System;

namespace CalbeVo
{
    public class AppCustomValues
    {
		#region Constructors

		public AppCustomValues() { }

		#endregion

		#region [ Proprieties ]

		public long Id { get; set; }
		public String Guid { get; set; }
        public String Description { get; set; }
        public String ElementKey { get; set; }
        /// <summary>
        /// Parsed as a JSON list of DictionaryAppCustomValues by the
        /// AppCustomValuesReturn(AppCustomValues) constructor.
        /// </summary>
        public String DictionaryValues { get; set; }
		public long AppId { get; set; }
		public string ReferencedKey { get; set; }
		public bool ProfilingEnabled { get; set; }

		#endregion
	}
}
