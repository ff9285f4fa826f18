/*
 * Holds one news item as plain data: title and text, three lists of media links, nullable dates,
 * visibility, read state with a read count, and an owning user id. The parameterless constructor
 * gives empty lists and DateTime.MinValue dates, while the full constructor stores each argument
 * as given, with no checks.
 */
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// A news item with its media links, scheduling and read tracking.
    /// </summary>
    public class InfoContent
    {
        #region Constructors

        public InfoContent()
        {
            ListUriImages = new List<UriObject>();
            ListUriAudio = new List<UriObject>();
            ListUriOther = new List<UriObject>();
            // new DateTime() is DateTime.MinValue, so these nullable dates start with a value and
            // HasValue is true, unlike in the full constructor where they can be null.
            Timestamp = new DateTime();
            ScheduledTime = new DateTime();
            LastDateModified = new DateTime();
            // UserId starts at 0, not null.
            UserId = 0;
        }

        /// <summary>
        /// Skips the defaults from the parameterless constructor, so null lists and dates stay
        /// null.
        /// </summary>
        public InfoContent(long id, string guid, string title, string text, List<UriObject> listUriImages, List<UriObject> listUriAudio, List<UriObject> listUriOther,
            DateTime? timestamp, long appId, bool isVisible, DateTime? scheduledTime, bool read, int countread, long? userid, bool datedeferred, DateTime? lastdatemodified)
        {
            Id = id;
            Guid = guid;
            Title = title;
            Text = text;
            // The lists are kept by reference, so later changes the caller makes to them show up
            // here too.
            ListUriImages = listUriImages;
            ListUriAudio = listUriAudio;
            ListUriOther = listUriOther;
            Timestamp = timestamp;
            AppId = appId;
            Visible = isVisible;
            ScheduledTime = scheduledTime;
            Read = read;
            // No range check, so any int, even a negative one, is stored.
            CountRead = countread;
            UserId = userid;
            DateDeferred = datedeferred;
            LastDateModified = lastdatemodified;
        }

        #endregion

        #region [ Proprieties ]

        public long Id { get; set; }
		public string Guid { get; set; }
		public String Title { get; set; }
		public String Text { get; set; }
        public List<UriObject> ListUriImages { get; set; }
        public List<UriObject> ListUriAudio { get; set; }
        public List<UriObject> ListUriOther { get; set; }
        public DateTime? Timestamp { get; set; }
		public long AppId { get; set; }
		public bool Visible { get; set; }
		public DateTime? ScheduledTime { get; set; }
		public bool Read { get; set; }
		public int CountRead { get; set; }
		/// <summary>
		/// Nullable, so the full constructor can store null, while the parameterless constructor
		/// sets 0.
		/// </summary>
		public long? UserId { get; set; }
		public bool DateDeferred { get; set; }
		public DateTime? LastDateModified { get; set; }

		#endregion
	}
}
