/*
 * Describes how an element's primary text is put together: a type, a list of object names, a
 * separator and a formatted text.
 */
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    public class PrimaryObject
    {
        #region Constructors

        /// <summary>
        /// ListObjectsName is never null after this constructor.
        /// </summary>
        public PrimaryObject()
        {
            ListObjectsName = new List<string>();
        }

        /// <summary>
        /// A null source is treated as an empty PrimaryObject, so the copy gets default values
        /// instead of throwing.
        /// </summary>
        public PrimaryObject(PrimaryObject primaryObject) : this()
        {
            primaryObject = primaryObject ?? new PrimaryObject();
            Type = primaryObject.Type;
            Separator = primaryObject.Separator;
            FormattedText = primaryObject.FormattedText;
            // The names are added to the new list from this(), so the copy's list is separate from
            // the source's. A null ListObjectsName on the source throws.
            foreach (string name in primaryObject.ListObjectsName)
            {
                ListObjectsName.Add(name);
            }
        }

        /// <summary>
        /// Keeps the given list reference, and a null argument replaces the empty list from this().
        /// FormattedText stays null.
        /// </summary>
        public PrimaryObject(EnumPrimaryObject type, List<string> listObjectsName, string separator) : this()
        {
            Type = type;
            ListObjectsName = listObjectsName;
            Separator = separator;
        }

        #endregion

        #region [ Proprieties ]

        public EnumPrimaryObject Type { get; set; }
        public List<String> ListObjectsName { get; set; }
        public String Separator { get; set; }
        public String FormattedText { get; set; }

        #endregion
    }
}
