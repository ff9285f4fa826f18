// Stand-in for Xamarin.Essentials: PhoneDialer, which opens the phone's dialer with a number. Each
// number the app dials is kept in Dialed.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Record: every number the app opened the dialer with, in order.
        /// </summary>
        public static List<string> Dialed { get; } = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            lock (Dialed)
            {
                Dialed.Add(number);
            }
        }
    }
}
