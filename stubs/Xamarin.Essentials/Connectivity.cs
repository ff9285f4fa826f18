// Stand-in for Xamarin.Essentials: Connectivity. The phone it stands in for is on the Internet
// over WiFi. The host or a test can change either answer; a change raises ConnectivityChanged, as
// the platform does when the network comes and goes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public enum ConnectionProfile
    {
        WiFi,
        Cellular
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs()
        {
        }
    }

    public static class Connectivity
    {
        private static NetworkAccess networkAccess = NetworkAccess.Internet;
        private static ConnectionProfile[] connectionProfiles = { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// Internet unless the host sets otherwise.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                return networkAccess;
            }
            set
            {
                if (networkAccess != value)
                {
                    networkAccess = value;
                    OnConnectivityChanged();
                }
            }
        }

        /// <summary>
        /// The active connections, WiFi unless the host sets otherwise.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                return connectionProfiles;
            }
            set
            {
                ConnectionProfile[] profiles = (value ?? Enumerable.Empty<ConnectionProfile>()).ToArray();
                if (!profiles.SequenceEqual(connectionProfiles))
                {
                    connectionProfiles = profiles;
                    OnConnectivityChanged();
                }
            }
        }

        private static void OnConnectivityChanged()
        {
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs());
        }
    }
}
