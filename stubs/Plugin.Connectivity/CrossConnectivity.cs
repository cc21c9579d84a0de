// Stand-in for Xam.Plugin.Connectivity (no registry serves it): the phone's network state, which
// the device stand-in switches off and on with Switch.
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static IConnectivity Current => Network;

        public static PhoneNetwork Network { get; } = new PhoneNetwork();
    }

    public class PhoneNetwork : IConnectivity
    {
        public bool IsConnected { get; private set; } = true;

        public IEnumerable<ConnectionType> ConnectionTypes =>
            IsConnected ? new[] { ConnectionType.WiFi } : new ConnectionType[0];

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// A phone starting up: no listeners yet, the network as given.
        /// </summary>
        public void PowerOn(bool connected)
        {
            ConnectivityChanged = null;
            IsConnected = connected;
        }

        /// <summary>
        /// Turns the network on or off and tells the listeners, as the phone's broadcast does.
        /// </summary>
        public void Switch(bool connected)
        {
            if (IsConnected == connected)
                return;
            IsConnected = connected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }
    }
}
