/*
 * Carries the new UserProfile to UserProfileChanged handlers; it is stored as given and read-only
 * afterwards.
 */
using Renravan.FastSupport.Apps.Model.TapioResponseModel;
using System;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public class UserProfileChangedEventArgs : EventArgs
    {
        public UserProfileChangedEventArgs(UserProfile data)
        {
            UserProfile = data;
        }

        public UserProfile UserProfile { get; }
    }
}
