// Stand-in for Plugin.LocalNotifications: the phone's notifications. Nothing pops up; every
// notification the app schedules is kept in Shown.
using System;
using System.Collections.Generic;
using Plugin.LocalNotifications.Abstractions;

namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; } = new RecordedNotifications();

        /// <summary>
        /// Record: every notification the app scheduled, in order.
        /// </summary>
        public static List<(string Title, string Body, int Id, DateTime NotifyTime)> Shown { get; } = new List<(string Title, string Body, int Id, DateTime NotifyTime)>();
    }

    internal class RecordedNotifications : ILocalNotifications
    {
        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            lock (CrossLocalNotifications.Shown)
            {
                CrossLocalNotifications.Shown.Add((title, body, id, notifyTime));
            }
        }
    }
}
