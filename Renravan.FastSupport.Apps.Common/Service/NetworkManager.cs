/*
 * Reports device connectivity through Plugin.Connectivity's CrossConnectivity singleton. It
 * republishes the plugin's change events as a plain bool. It also checks whether the backend
 * answers on its check endpoint at the configured base URL. That request uses its own HttpClient
 * with the ModernHttpClient native handler, so it carries no authentication token. GetServerStatus
 * only ever yields Unknown or ReachableAndRunning.
 */
using System;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Model.Backend;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Net.Http;
using System.Linq;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class NetworkManager : INetworkManager
    {
        public NetworkManager()
        {
            // Relays each plugin change as the IsConnected flag, with this manager as the sender.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                ConnectionStateChanged?.Invoke(this, args.IsConnected);
            };
        }

        #region Private fields

        /// <summary>
        /// Read once per process and shared by every instance; it supplies the base URL for the
        /// status check.
        /// </summary>
        private static readonly IConfigurationSettings _Settings = ConfigurationManager.GetConfigurationSettings();

        #endregion

        #region Class methods

        public event EventHandler<bool> ConnectionStateChanged;

        public bool IsConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        public bool IsConnectedToWifi()
        {
            // Where the plugin is unsupported, this reports true, treating the device as on Wi-Fi.
            if (!CrossConnectivity.IsSupported)
                return true;

            return CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi);
        }

        public async Task<ServerStatus> GetServerStatus()
        {
            // Offline short-circuits to Unknown without sending any request.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return ServerStatus.Unknown;
            }

            using (var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    httpClient.BaseAddress = new Uri(_Settings.RestServiceBaseUrl);
                    HttpResponseMessage responseMessage;
                    try
                    {
                        responseMessage = await httpClient.GetAsync("check");
                        var content = await responseMessage.Content.ReadAsStringAsync();
                        var response = JsonConvert.DeserializeObject<StatusResponse>(content);

                        // The status code isn't checked: an error body is still parsed. A parse
                        // failure, a null result or any other exception ends as Unknown, and only
                        // IsOk yields ReachableAndRunning.
                        return response.IsOk()
                            ? ServerStatus.ReachableAndRunning
                            : ServerStatus.Unknown;
                    }
                    catch (Exception)
                    {
                        return ServerStatus.Unknown;
                    }
                }
        }


        #endregion
    }
}
