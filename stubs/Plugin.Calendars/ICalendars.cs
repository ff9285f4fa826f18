// Stand-in for Plugin.Calendars: what the app asks of the phone's calendars.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Calendars.Abstractions
{
    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();

        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}
