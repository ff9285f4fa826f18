// Stand-in for Plugin.LocalNotifications: what the app asks of the phone's notifications.
using System;

namespace Plugin.LocalNotifications.Abstractions
{
    public interface ILocalNotifications
    {
        /// <summary>
        /// Schedules a notification with the title and body, shown at notifyTime.
        /// </summary>
        void Show(string title, string body, int id, DateTime notifyTime);
    }
}
