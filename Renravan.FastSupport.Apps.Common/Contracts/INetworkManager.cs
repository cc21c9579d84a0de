/*
 * Contract for checking connectivity, Wi-Fi and the server's status, and for hearing when the
 * connection state changes.
 */
using System;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public enum ServerStatus
    {
        Unknown,
        ReachableAndRunning,
    }

    public interface INetworkManager
    {
        event EventHandler<bool> ConnectionStateChanged;
        bool IsConnected();
        bool IsConnectedToWifi();
        Task<ServerStatus> GetServerStatus();
    }
}
