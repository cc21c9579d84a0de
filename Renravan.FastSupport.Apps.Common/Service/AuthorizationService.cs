/*
 * Initialize must run before GetUserProfileAsync, because it loads the settings that supply the
 * client credentials, token URL and discovery base path. One call then makes two requests on one
 * HttpClient: a form-encoded token request, whose access_token becomes the bearer header of the
 * profile GET. Its result is stored in UserProfile, which callers read after true, and
 * UserProfileChanged is raised with it. Every failure path returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model.TapioResponseModel;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renravan.FastSupport.Apps.Common.Service
{
    /// <summary>
    /// Checks the signed-in e-mail against the global discovery service: with an access token for
    /// the app's client credentials it asks for the e-mail's user profile and keeps it.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        private static readonly ILogger _Logger = LogManager.GetLogger<AuthorizationService>();
        /// <summary>
        /// Null until Initialize runs; a call before that throws a NullReferenceException inside
        /// the try and so returns false.
        /// </summary>
        private IConfigurationSettings _Settings;

        public event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;

        public UserProfile UserProfile { get; private set; }

        public void Initialize()
        {
            _Settings = ConfigurationManager.GetConfigurationSettings();
        }

        /// <summary>
        /// True when the service returned a profile for the e-mail; any failure gives false.
        /// </summary>
        public async Task<bool> GetUserProfileAsync(string userEmail, CancellationToken cancellationToken)
        {
            // Cancellation through the token also arrives here as an exception and gives false
            // instead of propagating.
            try
            {
                using (var client = new HttpClient(new NativeMessageHandler()))
                {
                    var tokenRequest = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "client_credentials" },
                        { "client_id", _Settings.ClientId },
                        { "client_secret", _Settings.ClientSecret },
                        { "resource", _Settings.TargetResource },
                    });
                    var tokenResponse = await client.PostAsync($"{_Settings.AccessTokenUrl}/oauth2/token", tokenRequest, cancellationToken);
                    tokenResponse.EnsureSuccessStatusCode();
                    // The token response must be JSON with an access_token field; if that field is
                    // missing, the indexer gives null, ToString throws, and the catch returns
                    // false.
                    var token = JObject.Parse(await tokenResponse.Content.ReadAsStringAsync())["access_token"].ToString();

                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    var response = await client.GetAsync($"{_Settings.GlobalDiscoBasePath}/api/userprofile?email={Uri.EscapeDataString(userEmail)}", cancellationToken);
                    // A non-success status here is only a warning and leaves UserProfile as it
                    // was; a failed token request instead throws from EnsureSuccessStatusCode and
                    // is logged as an error.
                    if (!response.IsSuccessStatusCode)
                    {
                        _Logger.Warning($"no user profile for {userEmail}: {response.StatusCode}");
                        return false;
                    }
                    UserProfile = JsonConvert.DeserializeObject<UserProfile>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return false;
            }
            // Reached only after a successful profile request; a body of the JSON text null
            // deserializes to null, so the event then carries null and the method returns false.
            UserProfileChanged?.Invoke(this, new UserProfileChangedEventArgs(UserProfile));
            return UserProfile != null;
        }
    }
}
