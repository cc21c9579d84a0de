// Stand-in for Microsoft.Identity.Client and the sign-in service behind it (the real library
// cannot sign in on this host). The interactive sign-in shows the device's sign-in prompt, where
// the person types the e-mail address; an empty answer cancels. It issues an unsigned ID token
// with the email and name claims and keeps its accounts in the app's folder, so a silent sign-in
// works after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Imitates the public client flow: the builder keeps only the B2C policy, and both parameter
    /// builders hand back to the application, which reads and rewrites its JSON account file on
    /// each call. Unlike the real library, the client id, the scopes and the parent window are
    /// ignored.
    /// </summary>
    public class UIParent
    {
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string message) : base(message) => ErrorCode = errorCode;

        public string ErrorCode { get; }
    }

    public class AccountId
    {
        public string Identifier { get; set; }
    }

    public interface IAccount
    {
        string Username { get; }
        AccountId HomeAccountId { get; }
    }

    public class AuthenticationResult
    {
        public string IdToken { get; set; }
        public IAccount Account { get; set; }
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        Task RemoveAsync(IAccount account);
    }

    public class PublicClientApplicationBuilder
    {
        private string _Policy = string.Empty;

        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();

        /// <summary>
        /// The policy is the authority's last path segment, as in .../tfp/tenant/policy.
        /// </summary>
        public PublicClientApplicationBuilder WithB2CAuthority(string authorityUri)
        {
            _Policy = new Uri(authorityUri).Segments.Last().Trim('/');
            return this;
        }

        public IPublicClientApplication Build() => new PublicClientApplication(_Policy);
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication _Application;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication application) => _Application = application;

        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        public Task<AuthenticationResult> ExecuteAsync() => _Application.SignInAsync();
    }

    public class AcquireTokenSilentParameterBuilder
    {
        private readonly PublicClientApplication _Application;
        private readonly IAccount _Account;

        internal AcquireTokenSilentParameterBuilder(PublicClientApplication application, IAccount account)
        {
            _Application = application;
            _Account = account;
        }

        public Task<AuthenticationResult> ExecuteAsync() => _Application.SilentAsync(_Account);
    }

    public class PublicClientApplication : IPublicClientApplication
    {
        /// <summary>
        /// The sign-in page: set by the device, it asks the person for the e-mail address.
        /// </summary>
        public static Func<Task<string>> SignInPage { get; set; }

        private readonly string _Policy;

        internal PublicClientApplication(string policy) => _Policy = policy;

        private static string CachePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "msal.accounts.json");

        public Task<IEnumerable<IAccount>> GetAccountsAsync() => Task.FromResult<IEnumerable<IAccount>>(Load());

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) => new AcquireTokenInteractiveParameterBuilder(this);

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) => new AcquireTokenSilentParameterBuilder(this, account);

        public Task RemoveAsync(IAccount account)
        {
            Save(Load().Where(a => a.HomeAccountId.Identifier != account.HomeAccountId.Identifier).ToList());
            return Task.CompletedTask;
        }

        internal async Task<AuthenticationResult> SignInAsync()
        {
            var email = SignInPage == null ? null : await SignInPage();
            if (string.IsNullOrWhiteSpace(email))
                throw new MsalException("authentication_canceled", "User canceled authentication.");
            email = email.Trim();
            var account = new Account
            {
                Username = email,
                HomeAccountId = new AccountId { Identifier = $"{Guid.NewGuid()}-{_Policy.ToLowerInvariant()}.{Guid.NewGuid()}" },
            };
            Save(Load().Where(a => a.Username != email).Append(account).ToList());
            return Issue(account);
        }

        internal Task<AuthenticationResult> SilentAsync(IAccount account)
        {
            var cached = account == null ? null : Load().FirstOrDefault(a => a.HomeAccountId.Identifier == account.HomeAccountId.Identifier);
            if (cached == null)
                throw new MsalException("user_null", "No account or login hint was passed to the AcquireTokenSilent call.");
            return Task.FromResult(Issue(cached));
        }

        private static AuthenticationResult Issue(Account account)
        {
            string Encode(object part) => Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(part)))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var claims = new { email = account.Username, name = account.Username.Split('@')[0], oid = account.HomeAccountId.Identifier };
            var token = Encode(new { alg = "none", typ = "JWT" }) + "." + Encode(claims) + ".";
            return new AuthenticationResult { IdToken = token, Account = account };
        }

        private static List<Account> Load() =>
            File.Exists(CachePath) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(CachePath)) : new List<Account>();

        private static void Save(List<Account> accounts) => File.WriteAllText(CachePath, JsonConvert.SerializeObject(accounts));

        private class Account : IAccount
        {
            public string Username { get; set; }
            public AccountId HomeAccountId { get; set; }
        }
    }
}
