/*
 * Declares loading a user profile by email with cancellation, reporting success as a bool and
 * announcing the profile through UserProfileChanged.
 */
using Renravan.FastSupport.Apps.Model.TapioResponseModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
	public interface IAuthorizationService
	{
		void Initialize();
		Task<bool> GetUserProfileAsync(string userEmail, CancellationToken cancellationToken);
		event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;
		UserProfile UserProfile { get; }
	}
}
