/*
 * Pairs a list of InfoContent items with a total save count.
 */
using System.Collections.Generic;

namespace CalbeVo
{
    public class InfoContentPlusCount
    {
        #region Constructors

        /// <summary>
        /// The list starts empty and CountAllSave at zero.
        /// </summary>
        public InfoContentPlusCount()
        {
            ListInfoContent = new List<InfoContent>();
        }

        /// <summary>
        /// Does not call this(), so a null list stays null. CountAllSave is kept as given and is
        /// not checked against the list's length.
        /// </summary>
        public InfoContentPlusCount(List<InfoContent> listInfoContent, int countAllSave)
        {
            ListInfoContent = listInfoContent;
            CountAllSave = countAllSave;
        }

        #endregion

        #region [ Proprieties ]

        public List<InfoContent> ListInfoContent { get; set; }
        public int CountAllSave { get; set; }

		#endregion
	}
}
