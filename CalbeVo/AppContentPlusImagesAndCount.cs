/*
 * Bundles a list of AppContentPlusImages records with two integer counts, CountSave and
 * CountAllSave.
 */
using System.Collections.Generic;

namespace CalbeVo
{
    public class AppContentPlusImagesAndCount
    {
        public AppContentPlusImagesAndCount()
        {
            ListAppContentPlusImages = new List<AppContentPlusImages>();
        }

        /// <summary>
        /// Does not chain to this(), so a null list argument leaves the list null instead of empty.
        /// </summary>
        public AppContentPlusImagesAndCount(
            List<AppContentPlusImages> listAppContentPlusImages, int countSave, int countAllSave)
        {
            ListAppContentPlusImages = listAppContentPlusImages;
            CountSave = countSave;
            CountAllSave = countAllSave;
        }

        public List<AppContentPlusImages> ListAppContentPlusImages { get; set; }
        
        public int CountSave { get; set; }
        public int CountAllSave { get; set; }
    }
}
