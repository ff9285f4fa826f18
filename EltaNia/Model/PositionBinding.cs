using System;
using CalbeVo;

namespace EltaNia.Model
{
    /// <summary>
    /// A class type for position records with their positions - the binding with them in the database.
    /// </summary>
    public class PositionBinding
    {
        public PositionBinding()
        {
            // Starts with a non-null position so a record built without arguments has one.
            Position = new PositionObject();
            TextColor = "#000";
        }

        /// <summary>
        /// Chains to the parameterless constructor, so its defaults are set first and then
        /// overwritten; a null position or colour replaces the defaults with null.
        /// </summary>
        public PositionBinding(string location, PositionObject position, string textColor, DateTime timestamp) : this()
        {
            Location = location;
            Position = position;
            TextColor = textColor;
            // TimestampLocal converts this value on every read, so a value with Kind Local comes
            // back unchanged, and an Unspecified one is treated as UTC.
            Timestamp = timestamp;

        }

        /// <summary>
        /// Gets or sets the location of the position - where it is from.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location { get; set; }
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public PositionObject Position { get; set; }
        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        public string TextColor { get; set; }

        /// <summary>
        /// Gets or sets the date of the timestamp - when have been saved to the database.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets the timestamp local - local time of the timestamp.
        /// </summary>
        /// <value>
        /// The timestamp local.
        /// </value>
        public DateTime TimestampLocal { get => Timestamp.ToLocalTime(); }
    }
}
