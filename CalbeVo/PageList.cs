using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// Pagine di un'app per un tipo di device: la lista delle pagine (ognuna una lista di sezioni)
    /// e l'elemento primario che descrive il record.
    /// </summary>
    public class PageList
    {
        public PageList()
        {
            Objects = new List<SectionUIList>();
            PrimaryObject = new PrimaryObject();
        }

        /// <summary>
        /// Deep copy: each page goes through the SectionUIList copy constructor and the primary
        /// object through its own, so the copy shares no state with the source.
        /// </summary>
        public PageList(PageList pageList) : this()
        {
            foreach (SectionUIList page in pageList.Objects)
            {
                Objects.Add(new SectionUIList(page));
            }
            PrimaryObject = new PrimaryObject(pageList.PrimaryObject);
        }

        public List<SectionUIList> Objects { get; set; }
        public PrimaryObject PrimaryObject { get; set; }
    }
}
