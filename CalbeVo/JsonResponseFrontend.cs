using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// One field as shown to the user: its label, its value and the control name.
    /// </summary>
    public class JsonViewerFrontend
    {
        public JsonViewerFrontend()
        {
        }

        public JsonViewerFrontend(string label, object value, string name)
        {
            this.Label = label;
            this.Value = value;
            this.Name = name;
        }

        /// <summary>
        /// Rappresenta la label del control
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Rappresente il valore dello stesso
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Nome del control
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// The payload of a remote capture: the fields, media, viewer data and the sending user.
    /// </summary>
    public class JsonRemoteEndpoint
    {
        /// <summary>
        /// Every list and object starts non-null, so a freshly built payload serializes with empty
        /// collections.
        /// </summary>
        public JsonRemoteEndpoint()
        {
            this.ListObj = new List<JsonViewerFrontend>();
            this.ListMedia = new List<UriObject>();
            this.ObjectFrontend = new ObjFrontendViewer();
            this.UserToSend = new UserRemoteCall();
            this.ListCustomFields = new List<JsonViewerFrontend>();
        }

        /// <summary>
        /// Lista dei campi da mostrare e/o inviare
        /// </summary>
        public List<JsonViewerFrontend> ListObj { get; set; }

        /// <summary>
        /// Oggetto che serve per la visualizzazione della remote capture in sola lettura
        /// </summary>
        public ObjFrontendViewer ObjectFrontend { get; set; }

        /// <summary>
        /// Lista degli URL verso i files.
        /// Questa lista viene riempita o su lettura di un'app interrotta, e quindi solo con URL, o quando l'utente ha eseguito delle operazioni
        /// di upload.
        /// </summary>
        public List<UriObject> ListMedia { get; set; }

        /// <summary>
        /// per ora violazione o salva
        ///   - Last: quando la remote capture ha uno stato last non viene instanziato nessun frontend e viene mostrata una finestra di info all'utente e basta
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// E' l'id univoco del record associato al profiler
        /// </summary>
        public string RowKey { get; set; }

        /// <summary>
        /// Info dell'utente che invia la remote capture
        /// </summary>
        public UserRemoteCall UserToSend { get; set; }

        /// <summary>
        /// Lista dei campi da mostrare e/o inviare
        /// </summary>
        public List<JsonViewerFrontend> ListCustomFields { get; set; }
    }

    /// <summary>
    /// Sottoinsieme delle info dell'utente che gli altri utenti riceveranno quando riceveranno il json. Questa classe esiste per avere meno messaggi
    /// sul table storage, poi viene usata nel frontend obviously
    /// </summary>
    public class UserRemoteCall
    {
        public UserRemoteCall()
        {
        }

        /// <summary>
        /// Chains to the default constructor, which sets nothing, then copies each value as given.
        /// </summary>
        public UserRemoteCall(long id, string guid, string username, string name, string surname, string externalCode)
            : this()
        {
            this.Id = id;
            this.Guid = guid;
            this.Username = username;
            this.Name = name;
            this.Surname = surname;
            this.ExternalCode = externalCode;
        }

        public long Id { get; set; }

        /// <summary>
        /// Utilizzato per foto utente che invia json
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Username da mostrare all'utente
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Name utente
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Surname utente
        /// </summary>
        public string Surname { get; set; }

        /// <summary>
        /// Codice associato all'utente
        /// </summary>
        public string ExternalCode { get; set; }
    }
}
