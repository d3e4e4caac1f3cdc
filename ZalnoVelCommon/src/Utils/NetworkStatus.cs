/*
 * Reports whether any network is available and re-raises the system's availability change as its
 * own event with its own args. The system event is subscribed only while at least one handler is
 * attached, and it is detached again when the last handler is removed. Handlers receive a null
 * sender.
 */
using System;
using System.Net.NetworkInformation;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Whether a network is available, and an event raised when that changes.
    /// </summary>
    public static class NetworkStatus
    {
        private static NetworkStatusChangedHandler availabilityChanged;

        public static bool IsAvailable
        {
            // Queried fresh from the system on each read, with no caching.
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static event NetworkStatusChangedHandler AvailabilityChanged
        {
            add
            {
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                }
                availabilityChanged += value;
            }
            remove
            {
                availabilityChanged -= value;
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                }
            }
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Copying the handler to a local first means a concurrent remove cannot null it
            // between the check and the call.
            NetworkStatusChangedHandler handler = availabilityChanged;
            if (handler != null)
            {
                // Runs on whichever thread the system event arrives on, so UI handlers have to
                // marshal back to their own thread.
                handler(null, new NetworkStatusChangedArgs(e.IsAvailable));
            }
        }
    }

    public class NetworkStatusChangedArgs : EventArgs
    {
        public NetworkStatusChangedArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        public bool IsAvailable { get; private set; }
    }
}
