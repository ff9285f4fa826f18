/*
 * Holds one saved content record together with its image, audio and video URI lists, positions,
 * frontend viewer objects, state, owner and three GDPR flags with their detail list. The
 * parameterless constructor fills every list and object property with an empty instance. Both full
 * constructors chain to it and then overwrite each property from their arguments. The two differ
 * only in how the GDPR details arrive: as a ready list, or as a JSON string that Newtonsoft
 * parses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, so inserting or reordering
    /// a member shifts the numbers of every member after it.
    /// </summary>
    public enum TypeObjectValue
    {
        Default,
        DictionaryAppValues,
        ListCheckListObjectUI
    }

    public class AppContentPlusImages
    {
        /// <summary>
        /// Gives non-null empty lists and objects, so a caller can add to ListURI, ListAudio and
        /// the others at once. AppContent, RowKey, Description, Username and the state strings stay
        /// null, and CreationDate becomes DateTime.MinValue.
        /// </summary>
        public AppContentPlusImages()
        {         
            ListURI = new List<UriObject>();
            ListAudio = new List<UriObject>();
            ListVideo = new List<UriObject>();
            CreationDate = new DateTime();
            ObjectFrontend = new ObjFrontendViewer();
            ObjectFrontendTable = new ObjectFrontendTableViewer();
            ListJsonViewer = new List<JsonViewerFrontend>();
            Position = new List<PositionObject>();
            User = new UserClient();
            ListGDPRDetail = new List<GDPRDetailObject>();
        }

        /// <summary>
        /// Runs this() first and then assigns every argument as given. A null list or object
        /// argument therefore replaces the empty default with null, and the caller's list instance
        /// is stored rather than a new one.
        /// </summary>
        public AppContentPlusImages(
            string appContent, 
            List<UriObject> listURI, 
            List<UriObject> listAudio, 
            List<UriObject> listVideo, 
            string rowKey, 
            string description, 
            string username, 
            DateTime creationDate, 
            List<PositionObject> position, 
            ObjFrontendViewer objectFrontend, 
            ObjectFrontendTableViewer objectFrontendTable, 
            List<JsonViewerFrontend> listJsonViewer,
            bool allowModify,
            string stateId,
            string stateDescription,
            long userId,
            UserClient user,
            bool gdpr1,
            bool gdpr2,
            bool gdpr3,
            List<GDPRDetailObject> listGdprDetail
            ) : this()
        {
            AppContent = appContent;
            ListURI = listURI;
            ListAudio = listAudio;
            ListVideo = listVideo;
            RowKey = rowKey;
            Description = description;
            Username = username;
            CreationDate = creationDate;
            Position = position;
            ObjectFrontend = objectFrontend;
            ObjectFrontendTable = objectFrontendTable;
            ListJsonViewer = listJsonViewer;
            AllowModify = allowModify;
            StateId = stateId;
            StateDescription = stateDescription;
            UserId = userId;
            User = user;
            GDPR1 = gdpr1;
            GDPR2 = gdpr2;
            GDPR3 = gdpr3;
            ListGDPRDetail = listGdprDetail;

        }

        /// <summary>
        /// Makes the same assignments as the list-taking overload, except that the GDPR details
        /// come as JSON text. If the text is not valid JSON for a list of GDPRDetailObject,
        /// JsonConvert throws and the object is never constructed.
        /// </summary>
        public AppContentPlusImages(
            string appContent,
            List<UriObject> listURI,
            List<UriObject> listAudio,
            List<UriObject> listVideo,
            string rowKey,
            string description,
            string username,
            DateTime creationDate,
            List<PositionObject> position,
            ObjFrontendViewer objectFrontend,
            ObjectFrontendTableViewer objectFrontendTable,
            List<JsonViewerFrontend> listJsonViewer,
            bool allowModify,
            string stateId,
            string stateDescription,
            long userId,
            UserClient user,
            bool gdpr1,
            bool gdpr2,
            bool gdpr3,
            string gdprDetailStr
            ) : this()
        {
            AppContent = appContent;
            ListURI = listURI;
            ListAudio = listAudio;
            ListVideo = listVideo;
            RowKey = rowKey;
            Description = description;
            Username = username;
            CreationDate = creationDate;
            Position = position;
            ObjectFrontend = objectFrontend;
            ObjectFrontendTable = objectFrontendTable;
            ListJsonViewer = listJsonViewer;
            AllowModify = allowModify;
            StateId = stateId;
            StateDescription = stateDescription;
            UserId = userId;
            User = user;
            GDPR1 = gdpr1;
            GDPR2 = gdpr2;
            GDPR3 = gdpr3;
            // Null, empty or blank input keeps the empty list from this().
            if (!String.IsNullOrWhiteSpace(gdprDetailStr))
            {
                // For example, "[]" yields an empty list and a JSON array of two objects yields
                // two entries. Either way the parsed list replaces the one created in this().
                ListGDPRDetail = JsonConvert.DeserializeObject<List<GDPRDetailObject>>(gdprDetailStr);
            }
        }

        /// <summary>
        /// AppContentObjectUI serializzato
        /// </summary>
        public string AppContent { get; set; }

        public List<UriObject> ListURI { get; set; } 

        public List<UriObject> ListAudio { get; set; }

        public List<UriObject> ListVideo { get; set; }

        public string RowKey { get; set; }

        /// <summary>
        /// Descrizione dell'oggetto card
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Username di colui che sta salvando su Azure Storage
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Data di salvataggio / creazione del record (utile per la lista aziendale WEB)
        /// </summary>
        public DateTime CreationDate { get; set; }

        public List<PositionObject> Position { get; set; }

        /// <summary>
        /// Campo utile per l'oggetto di natura Formatted (può contenere la URI della html view da visualizzare o altri campi utili alla visualizzazione)
        /// </summary>
        public ObjFrontendViewer ObjectFrontend { get; set; }

        public ObjectFrontendTableViewer ObjectFrontendTable { get; set; }

        public List<JsonViewerFrontend> ListJsonViewer { get; set; }

        /// <summary>
        /// Dice se l'oggetto salvato può essere modificabile oppure no
        /// </summary>
        public bool AllowModify { get; set; }

        public string StateId { get; set; }
        public string StateDescription { get; set; }

        public long UserId { get; set; }

        public UserClient User { get; set; }

        /// <summary>
        /// The three flags are set independently, and nothing in this class ties them to
        /// ListGDPRDetail.
        /// </summary>
        public bool GDPR1 { get; set; }
        public bool GDPR2 { get; set; }
        public bool GDPR3 { get; set; }

        /// <summary>
        /// Filled either directly or by parsing gdprDetailStr; the parameterless constructor leaves
        /// it as an empty list.
        /// </summary>
        public List<GDPRDetailObject> ListGDPRDetail { get; set; }
    }
}
