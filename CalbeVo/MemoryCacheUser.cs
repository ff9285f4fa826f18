/*
 * Pairs a user's Guid with another Guid.
 */
using System;

namespace CalbeVo
{
    public class MemoryCacheUser
    {
        #region Constructors

        /// <summary>
        /// Both strings start empty, not null.
        /// </summary>
        public MemoryCacheUser()
        {
            UserGuid = String.Empty;
            Guid = String.Empty;
        }

        /// <summary>
        /// Values are stored as given, so nulls passed here stay null.
        /// </summary>
        public MemoryCacheUser(string userGuid, string guid)
        {
            UserGuid = userGuid;
            Guid = guid;
        }

        #endregion

        #region [ Properties ]
        public String UserGuid { get; set; }
        public String Guid { get; set; }
        #endregion
    }
}
