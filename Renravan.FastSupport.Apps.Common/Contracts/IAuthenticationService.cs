using System.Net.Http;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
	/// <summary>
	/// The codes Login returns, as IAuthenticationService documents them.
	/// </summary>
	public enum LoginResult
	{
		Error = -2,
		AuthCanceled = 0,
		Success = 1,
	}

	/// <summary>
	/// Login returns int codes from -2 to 2; callers must tell 2, a cancelled password reset, apart
	/// from 0, a cancelled login.
	/// </summary>
	public interface IAuthenticationService
    {
        #region public methods

        /// <summary>
        /// Initializes essential internal variables
        /// </summary>
        void Initialize();

        /// <summary>
        /// Perform authentication process without user interaction
        /// </summary>
        /// <returns>True if user could be logged on with cached credentials. False otherwise.</returns>
        Task<bool> SilentLogin();

        /// <summary>
        /// Perform authentication process with user interaction
        /// </summary>
        /// <returns>
        /// -2 = Unknown Error
        /// -1 = Login failed
        /// 0 = user cancelled login process
        /// 1 = success
        /// 2 = user cancelled password reset process
        /// </returns>
        Task<int> Login();

        /// <summary>
        /// Remove all user credentials from cache
        /// </summary>
        Task Logout();

        /// <summary>
        /// Creates a HttpClient that has been tokenized with a Bearer Token header
        /// </summary>
        /// <returns>Tokenized HttpClient/returns>
        Task<HttpClient> GetTokenizedHttpClient();

        #endregion
    }
}
