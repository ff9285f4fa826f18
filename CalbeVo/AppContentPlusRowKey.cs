/*
 * Pairs a serialized AppContent with the record's guid, timestamp, state, owner id and GDPR flags,
 * and keeps the GDPR details as unparsed text.
 */
using System;

namespace CalbeVo
{
    /// <summary>
    /// Oggetto che hanno l'esclusiva AppContent e l'Id nel RowKey del record (utile ad esempio per la ricerca rapida in tabella per aggiornare la record)
    /// </summary>
    public class AppContentPlusRowKey
    {
        /// <summary>
        /// Timestamp starts as DateTime.MinValue rather than null; every other property keeps its
        /// type's default.
        /// </summary>
        public AppContentPlusRowKey()
        {
            Timestamp = new DateTime();
        }

        /// <summary>
        /// Chains to this() and then assigns timestamp as given, so a null argument leaves
        /// Timestamp null.
        /// </summary>
        public AppContentPlusRowKey(
            string appContent, 
            string guid, 
            DateTime? timestamp,
            string stateId,
            string stateDescription,
            long userId,
            bool gdpr1,
            bool gdpr2,
            bool gdpr3,
            string gdprDetail
            ) : this()
        {
            AppContent = appContent;
            Guid = guid;
            Timestamp = timestamp;
            StateId = stateId;
            StateDescription = stateDescription;
            UserId = userId;
            GDPR1 = gdpr1;
            GDPR2 = gdpr2;
            GDPR3 = gdpr3;
            GDPRDetail = gdprDetail;
        }
        
        public string AppContent { get; set; }
        public string Guid { get; set; }
        public DateTime? Timestamp { get; set; }

        public string StateId { get; set; }
        public string StateDescription { get; set; }

        public long UserId { get; set; }

        public bool GDPR1 { get; set; }
        public bool GDPR2 { get; set; }
        public bool GDPR3 { get; set; }
        /// <summary>
        /// Kept as a string and not parsed here; the string-taking AppContentPlusImages constructor
        /// is what turns such text into a GDPRDetailObject list.
        /// </summary>
        public string GDPRDetail { get; set; }
    }
}
