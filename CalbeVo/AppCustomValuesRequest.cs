/*
 * Carries the data a caller sends to set an app's custom values: a description, an element key, a
 * list of dictionary entries, an Append flag, a referenced key and a user's Guid.
 */
using System.Collections.Generic;

namespace CalbeVo
{
    public class AppCustomValuesRequest
    {
        #region Constructors

        /// <summary>
        /// The parameterless constructor guarantees a non-null, empty DictionaryValues.
        /// </summary>
        public AppCustomValuesRequest()
        {
            DictionaryValues = new List<DictionaryAppCustomValues>();
        }

        /// <summary>
        /// this() creates an empty DictionaryValues, but the argument then replaces it. Passing
        /// null therefore leaves DictionaryValues null rather than empty.
        /// </summary>
        public AppCustomValuesRequest(string description, string elementKey, List<DictionaryAppCustomValues> dictionaryValues, bool append, string referencedKey, string userGuid) : this()
        {
            Description = description;
            ElementKey = elementKey;
            DictionaryValues = dictionaryValues;
            Append = append;
            ReferencedKey = referencedKey;
            UserGuid = userGuid;
        }

        #endregion

        #region [ Proprieties ]

        public string Description { get; set; }
        public string ElementKey { get; set; }
        public List<DictionaryAppCustomValues> DictionaryValues { get; set; }
        public bool Append { get; set; }
        public string ReferencedKey { get; set; }
        public string UserGuid { get; set; }

		#endregion

	}
}
