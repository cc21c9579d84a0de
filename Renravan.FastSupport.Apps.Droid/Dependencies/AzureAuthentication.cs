/*
 * Signs users in through MSAL against an Azure AD B2C tenant and hands out HttpClients that carry
 * the resulting ID token as a bearer header. Initialize must run first, because it builds the
 * client application that SilentLogin, Login and Logout all use. In the whitelabel environment
 * that client is never built, and AddTokenToRequest skips the token step. The three sign-in
 * operations take turns through one static semaphore. Every successful result goes through
 * SetValuesFromAuthenticationResult, which caches the token, fills the user name and email into
 * the application state and saves that state to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Logging;
using Microsoft.Identity.Client;
using ModernHttpClient;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:Xamarin.Forms.Dependency(typeof(Renravan.FastSupport.Apps.Droid.Dependencies.AzureAuthentication))]

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    public class AzureAuthentication : IAuthenticationService
    {
        private static readonly ILogger _Logger = LogManager.GetLogger<AzureAuthentication>();
        /// <summary>
        /// Static with a count of one, so every instance shares it, and silent login, interactive
        /// login and logout never run at the same time against the token and the account cache.
        /// </summary>
        private static readonly SemaphoreSlim _Semaphore = new SemaphoreSlim(1);
        private readonly IApplicationStateService _ApplicationStateService;
        private IPublicClientApplication _PublicClientApplication;
        private IConfigurationSettings _Settings;
        /// <summary>
        /// Holds the ID token, not an access token; it is both the bearer value and the key
        /// SetValuesFromAuthenticationResult compares to skip unchanged results.
        /// </summary>
        private string _Token;
        /// <summary>
        /// Set even when building the client failed, so a later call does not retry the build.
        /// </summary>
        private bool _IsInitialized;
        public Activity sth { get; private set; }


        public AzureAuthentication(IApplicationStateService applicationStateService)
        {
            _ApplicationStateService = applicationStateService;
        }

        


        public void Initialize()
        {
            // Settings are reloaded on every call, before the early return, so they are refreshed
            // even after initialization.
            _Settings = ConfigurationManager.GetConfigurationSettings();
            if (_IsInitialized)
            {
                return;
            }


            //if we use fastsupport service as a whitelabel we do not need to initialize microsoft depending stuff
            if (_ApplicationStateService.Current.Environment == ApplicationEnvironment.Whitelabel)
            {
                // The client application stays null here; AddTokenToRequest checks the same
                // environment and never reaches SilentLogin.
                return;
            }


            try
            {
                // The client is built against the sign-up/sign-in authority; Login builds a
                // separate one for the reset-password authority.
                _PublicClientApplication = PublicClientApplicationBuilder.Create(_Settings.ClientId).WithB2CAuthority(_Settings.AuthoritySignUpSignIn).Build();
            }
            catch (Exception ex)
            {
                //couldn't create instance of PublicClientApplication. Configuration probably wrong.
                _Logger.Error(ex.ToString());
            }
            
            _IsInitialized = true;
        }

        #region Login and handle authentication


        /// <summary>
        /// Returns true only when a cached account yields a token; any exception, including one
        /// from a null account, is logged and reported as false.
        /// </summary>
        public async Task<bool> SilentLogin()
        {
            try
            {
                await _Semaphore.WaitAsync();
                var accounts = await _PublicClientApplication.GetAccountsAsync();
                // Null when no cached account matches the sign-up/sign-in policy; the null is
                // passed on to AcquireTokenSilent.
                var firstAccount = GetUserByPolicy(accounts, _Settings.PolicySignUpSignIn);
                var result = await _PublicClientApplication.AcquireTokenSilent(_Settings.Scopes, firstAccount).ExecuteAsync();
                await SetValuesFromAuthenticationResult(result);
                // There is no finally block here, so the semaphore is released on each path by
                // hand.
                _Semaphore.Release();
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString());
                _Semaphore.Release();
                return false;
            }
        }


        /// <summary>
        /// Returns a LoginResult value cast to int: Success, AuthCanceled or Error.
        /// </summary>
        public async Task<int> Login()
        {
            try
            {
                await _Semaphore.WaitAsync();

                // The interactive UI needs the current activity as its parent.
                var authenticationResult = await _PublicClientApplication.AcquireTokenInteractive(_Settings.Scopes)
                    .WithParentActivityOrWindow(MainActivity.CurrentActivity)
                    .ExecuteAsync();
                await SetValuesFromAuthenticationResult(authenticationResult);
                _Logger.Debug("signed in: " + _ApplicationStateService.Current.Username);
                return (int)LoginResult.Success;
            }
            catch (Exception ex)
            {
                // When the error message carries this code, the interactive flow is repeated with
                // a one-off client on the reset-password authority. An exception from that retry
                // leaves the method, after the finally block has released the semaphore.
                if (ex.Message.Contains("AADB2C90118"))
                {
                    //forgotten password
                    IPublicClientApplication app = PublicClientApplicationBuilder.Create(_Settings.ClientId).
                        WithB2CAuthority(_Settings.AuthorityResetPw).Build();
                    var authenticationResult = await app.AcquireTokenInteractive(_Settings.Scopes)
                        .WithParentActivityOrWindow(MainActivity.CurrentActivity)
                        .ExecuteAsync();
                    await SetValuesFromAuthenticationResult(authenticationResult);
                    return (int)LoginResult.Success;
                }


                //Canceled login
                if ((ex as MsalException)?.ErrorCode == "authentication_canceled")
                {
                    return (int)LoginResult.AuthCanceled;
                }


                _Logger.Error(ex.Message);
                return (int)LoginResult.Error;
                    
            }

            finally
            {
                // Releases the semaphore once for every path, including the reset-password retry.
                _Semaphore.Release();
            }
        }

        /// <summary>
        /// Removes every cached account, forgets the token and then resets the application state.
        /// Errors are only logged, so the caller cannot tell whether logout fully succeeded.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                await _Semaphore.WaitAsync();
                var accounts = await _PublicClientApplication.GetAccountsAsync();

                foreach (var account in accounts)
                {
                    await _PublicClientApplication.RemoveAsync(account);
                }
                // Cleared so that the next login repopulates the application state even if it
                // returns the same token.
                _Token = null;

                await _ApplicationStateService.Reset();


                _Logger.Debug($"removed {accounts.Count()} user(s) from PCA users cache. Logout complete.");
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
            }
            finally
            {
                _Semaphore.Release();
            }
        }
        #endregion
        /// <summary>
        /// Each call creates a new client with the native handler and the service base URL, then
        /// runs a silent login, so the header carries the newest token available.
        /// </summary>
        public async Task<HttpClient> GetTokenizedHttpClient()
        {
            var handler = new NativeMessageHandler();
            var client = new HttpClient(handler)
            {
                BaseAddress = new Uri(_Settings.RestServiceBaseUrl)
            };
            await AddTokenToRequest(client);
            return client;
        }

        #region Utils

        private IAccount GetUserByPolicy(IEnumerable<IAccount> users, string policy)
        {
            foreach (var user in users)
            {
                // Takes the part of the home account identifier before the first dot and matches
                // only the policy in lower case. For example, "x-b2c_1_signin.tenant" with policy
                // "B2C_1_SignIn" gives "x-b2c_1_signin", which ends with "b2c_1_signin" and
                // matches.
                var userIdentifier = user.HomeAccountId.Identifier.Split('.')[0];
                if (userIdentifier.EndsWith(policy.ToLower())) return user;
            }
            return null;
        }

        private async Task AddTokenToRequest(HttpClient client)
        {
            //in the whitelabel environment no silent login is needed
            if (_ApplicationStateService.Current.Environment == ApplicationEnvironment.Whitelabel)
            {
                return;
            }

            // The result is ignored; if the silent login failed, the header uses whatever _Token
            // held before.
            await SilentLogin();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _Token);
        }

        private static string Base64UrlDecode(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            // Restores padding to a multiple of four. A length of 6 gives (4 - 2) % 4 = 2 '='
            // signs, and a length of 8 gives (4 - 0) % 4 = 0.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');

            var bytes = Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        private async Task SetValuesFromAuthenticationResult(AuthenticationResult authenticationResult)
        {
            // An identical token means the state already reflects it, so nothing is rewritten or
            // saved.
            if (_Token == authenticationResult.IdToken) return;
            _Token = authenticationResult.IdToken;
            ApplicationState appState = _ApplicationStateService.Current;
            appState.IsLoggedIn = authenticationResult.IdToken != null;
            appState.Username = authenticationResult.Account.Username;
            if (String.IsNullOrEmpty(appState.Username))
            {
                // Falls back to the token's "name" claim when the account has no user name.
                appState.Username = GetNameFromToken(_Token);
            }
            appState.EmailAddress = GetEmailFromToken(_Token);
            // Saved after every change, so the login state outlives an app restart.
            await _ApplicationStateService.PersistToDiskAsync();
        }

        private Dictionary<string, string> DecodeToken(string token)
        {
            // The payload is decoded without verifying the signature. The claims are only read for
            // display values here.
            var jwt = JsonConvert.DeserializeObject<Dictionary<string, object>>(Base64UrlDecode(token.Split('.')[1]));
            // Each claim value is flattened with ToString; the result is null only when the
            // payload JSON itself is null.
            return jwt?.ToDictionary(x => x.Key, x => x.Value.ToString());
        } 

        private string GetEmailFromToken(string token)
        {
            var tokenParts = DecodeToken(token);
            if (tokenParts == null) return null;
            tokenParts.TryGetValue("email", out var value);
            // A missing claim gives an empty string, so null signals that the payload could not be
            // read.
            return value ?? String.Empty;
        }

        private string GetNameFromToken(string token)
        {
            var tokenParts = DecodeToken(token);
            if (tokenParts == null) return null;
            tokenParts.TryGetValue("name", out var value);
            return value ?? String.Empty;
        }


        #endregion
    }
}
