using System;

namespace CalbeVo
{
    /// <summary>
    /// Classe per ritornare sia id che guid del contenuto appena creato
    /// </summary>
    public class ContentIdPlusGuid
    {
        /// <summary>
        /// Returns both keys of a newly created content item, so the caller needs no second lookup.
        /// </summary>
        public ContentIdPlusGuid()
        {
        }

        /// <summary>
        /// La chiave del contenuto sulla tabella Content
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// La chiave ContentGuid, la uso per costruire il container sullo storage
        /// </summary>
        public string Guid { get; set; }
    }
}
