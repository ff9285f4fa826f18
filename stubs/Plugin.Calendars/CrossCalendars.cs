// Stand-in for Plugin.Calendars: the phone's calendars are the ones the host lists in Calendars.
// An event the app adds goes to one of them (found by ExternalID, and it must accept new events)
// and is kept in AddedEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new HostCalendars();

        /// <summary>
        /// Host input: the calendars of the phone.
        /// </summary>
        public static List<Calendar> Calendars { get; } = new List<Calendar>();

        /// <summary>
        /// Record: every event the app added, with the calendar it went to, in order.
        /// </summary>
        public static List<(Calendar Calendar, CalendarEvent Event)> AddedEvents { get; } = new List<(Calendar Calendar, CalendarEvent Event)>();
    }

    internal class HostCalendars : ICalendars
    {
        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            IList<Calendar> calendars;
            lock (CrossCalendars.Calendars)
            {
                calendars = CrossCalendars.Calendars.ToList();
            }
            return Task.FromResult(calendars);
        }

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (calendar == null)
            {
                throw new ArgumentNullException(nameof(calendar));
            }
            if (calendarEvent == null)
            {
                throw new ArgumentNullException(nameof(calendarEvent));
            }

            Calendar target;
            lock (CrossCalendars.Calendars)
            {
                target = CrossCalendars.Calendars.FirstOrDefault(x => x.ExternalID != null && x.ExternalID == calendar.ExternalID);
            }
            if (target == null)
            {
                throw new ArgumentException("The calendar does not exist on the phone.", nameof(calendar));
            }
            if (!target.CanEditEvents)
            {
                throw new UnauthorizedAccessException("The calendar does not accept new events.");
            }

            lock (CrossCalendars.AddedEvents)
            {
                CrossCalendars.AddedEvents.Add((target, calendarEvent));
            }
            return Task.CompletedTask;
        }
    }
}
