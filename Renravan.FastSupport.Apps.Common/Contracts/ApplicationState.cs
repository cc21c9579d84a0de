/*
 * Holds the persisted app state: environment, login flag, user name and email, notification flag
 * and list display options, with non-null string defaults.
 */
using System;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public class ApplicationState
    {
        public ApplicationEnvironment Environment { get; set; }
        public bool IsLoggedIn { get; set; }
        public string Username { get; set; } = string.Empty;
        public string EmailAddress { get; set; } = string.Empty;
        public bool AreNotificationsActive { get; set; }
        public int LoadItemsCount { get; set; } = 100;
        public bool ShowClosedEvents { get; set; } = false;
        public bool ShowTapioNameInstead { get; set; } = false;

        override public string ToString()
        {
            // Leaves out the email address, the notification flag and the display options.
            return $"Environment: {Environment} | IsLoggedIn: {IsLoggedIn} | Username: {Username}" ;
        }
	}
}
