// Stand-in for Plugin.Calendars: a calendar of the phone, an event and an event's reminder.
using System;
using System.Collections.Generic;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }

        /// <summary>
        /// The phone's identifier of the calendar.
        /// </summary>
        public string ExternalID { get; set; }

        public bool CanEditEvents { get; set; }
    }

    public class CalendarEvent
    {
        public string Name { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Description { get; set; }

        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    /// <summary>
    /// A reminder at the calendar's default time before the event.
    /// </summary>
    public class CalendarEventReminder
    {
    }
}
