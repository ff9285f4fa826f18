/*
 * Shapes a custom value entry for return with its dictionary already parsed into a list, plus an
 * optional second list for the referenced key's values. It can be built empty, from a stored
 * AppCustomValues by parsing its JSON string, or from each field directly. The constructors differ
 * in what they leave null, so a reader of ReferencedDictionaryValues cannot assume a list.
 */
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    public class AppCustomValuesReturn
    {
        #region Constructors

        /// <summary>
        /// Both lists start empty, so an instance built this way never exposes null lists until a
        /// caller sets them.
        /// </summary>
        public AppCustomValuesReturn()
        {
            DictionaryValues = new List<DictionaryAppCustomValues>();
            ReferencedDictionaryValues = new List<DictionaryAppCustomValues>();
        }

        /// <summary>
        /// Skips this(), so ReferencedDictionaryValues stays null. DeserializeObject throws on
        /// invalid JSON and yields null for JSON "null".
        /// </summary>
        public AppCustomValuesReturn(AppCustomValues obj)
        {
            Id = obj.Id;
            Guid = obj.Guid;
            Description = obj.Description;
            ElementKey = obj.ElementKey;
            // A JSON array such as "[]" gives an empty list, and each array element becomes one
            // DictionaryAppCustomValues.
            DictionaryValues = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DictionaryAppCustomValues>>(obj.DictionaryValues);
            AppId = obj.AppId;
            ReferencedKey = obj.ReferencedKey;
            ProfilingEnabled = obj.ProfilingEnabled;
        }

        /// <summary>
        /// this() runs first, but every list argument then overwrites its default. A null argument
        /// leaves that list null.
        /// </summary>
        public AppCustomValuesReturn(long id, string guid, string description, string elementKey, List<DictionaryAppCustomValues> dictionaryValues,
            long appid, string referencedkey, List<DictionaryAppCustomValues> referencedDictionaryValues, bool profiling) : this()
        {
            Id = id;
            Guid = guid;
            Description = description;
            ElementKey = elementKey;
            DictionaryValues = dictionaryValues;
            AppId = appid;
            ReferencedKey = referencedkey;
            ReferencedDictionaryValues = referencedDictionaryValues;
            ProfilingEnabled = profiling;
        }

        #endregion

        #region [ Proprieties ]

        public long Id { get; set; }
		public String Guid { get; set; }
        public String Description { get; set; }
        public String ElementKey { get; set; }
        public List<DictionaryAppCustomValues> DictionaryValues { get; set; }
		public long AppId { get; set; }
		public string ReferencedKey { get; set; }
		/// <summary>
		/// Only the empty and full constructors touch this list. The constructor from
		/// AppCustomValues never sets it.
		/// </summary>
		public List<DictionaryAppCustomValues> ReferencedDictionaryValues { get; set; }
		public bool ProfilingEnabled { get; set; }

		#endregion
	}
}
