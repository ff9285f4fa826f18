using System;
using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// E' il formato in cui salvare nel JSON.
    /// </summary>
    public class SavedObject
    {
        public SavedObject()
        {
            // Starts empty so positions can be appended at once.
            Position = new List<PositionObject>();
        }

        /// <summary>
        /// Deep copy: each position is copied into a new PositionObject, so changing the copy
        /// leaves the source untouched. Throws if obj.Position is null.
        /// </summary>
        public SavedObject(SavedObject obj)
            : this()
        {
            Timestamp = obj.Timestamp;
            Description = obj.Description;
            JsonApp = obj.JsonApp;

            foreach (PositionObject item in obj.Position)
            {
                Position.Add(new PositionObject(item.Latitude, item.Longitude, item.Timestamp));
            }
            Username = obj.Username;
        }

        /// <summary>
        /// Keeps the given position list by reference; a null argument replaces the empty default.
        /// </summary>
        public SavedObject(DateTime timestamp, string description, string jsonApp, List<PositionObject> position, string username)
            : this()
        {
            Timestamp = timestamp;
            Description = description;
            JsonApp = jsonApp;
            Position = position;
            Username = username;
        }

        /// <summary>
        /// Timestamp del salvataggio
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Descrizione del salvataggio
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Corpo del salvataggio
        /// </summary>
        public string JsonApp { get; set; }

        /// <summary>
        /// Riferimento di posizione in cui è stata salvata la foto
        /// </summary>
        public List<PositionObject> Position { get; set; }

        /// <summary>
        /// La username dell'utente che ha ricevuto l'sms
        /// </summary>
        public string Username { get; set; }
    }
}
