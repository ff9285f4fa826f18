using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// A push notification for an app, with the list of users who have already seen it.
    /// </summary>
    public class PushNotification
    {
        public PushNotification()
        {
            if (!string.IsNullOrEmpty(ListUserNotify) && !string.IsNullOrWhiteSpace(ListUserNotify))
            {
                ListUserNotifyObj = JsonConvert.DeserializeObject<List<string>>(ListUserNotify);
            }

            Timestamp = default(DateTime);
        }

        /// <summary>
        /// Calls the default constructor first, then sets every field.
        /// </summary>
        public PushNotification(string guid, string title, string message, long appId, string listUserNotify, DateTime? timestamp)
            : this()
        {
            this.Guid = guid;
            this.Title = title;
            this.Message = message;
            this.AppId = appId;
            this.ListUserNotify = listUserNotify;
            // Null, empty or whitespace JSON gives an empty list. Malformed JSON makes
            // Newtonsoft.Json throw. Example: "[\"u1\",\"u2\"]" gives two entries.
            this.ListUserNotifyObj = !string.IsNullOrWhiteSpace(listUserNotify) ? JsonConvert.DeserializeObject<List<string>>(listUserNotify) : new List<string>();
            // Timestamp may stay null if the caller passes null.
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// E' un guid generato in api/PushNotification/CreatePushNotification, quando viene generato viene inserito nella tabella PushNotification.
        /// Poi viene passata lato frontend a tutti gli utenti del listUsers. Gli utenti, dopo averla ricevuta, si ricorderanno da parte loro
        /// che hanno già visto la push notification.
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Il titolo della push notification
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Il testo della push notification
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// E' l'id dell'app alla quale la push notification è associata
        /// </summary>
        public long AppId { get; set; }

        /// <summary>
        /// Lista degli utenti che hanno visto la push notification
        /// </summary>
        public string ListUserNotify { get; set; }

        /// <summary>
        /// Lista degli utenti che hanno visto la push notification.
        /// E' il risultato della deserializzazione della stringa ListUserNotify.
        /// </summary>
        public List<string> ListUserNotifyObj { get; set; }

        /// <summary>
        /// Data e ora in cui la push notification è stata scritta nel db
        /// </summary>
        public DateTime? Timestamp { get; set; }
    }
}
