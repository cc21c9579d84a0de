/*
 * Keeps the values in static properties, so they outlive any single page and stay set until
 * reassigned or reset.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.ViewModels;
using Renravan.FastSupport.Apps.Model;
using System.Collections.Generic;

namespace Renravan.FastSupport.Apps.Common.Helpers
{
    /// <summary>
    /// Contains data from a source domain page which may be helpful in the destination domain page.
    /// </summary>
    public static class StoreNavigationData
    {
        public static Notification LastNotification { get; set; }
        public static EventViewModel LastEvent { get; set; } = null;
        public static List<EventViewModel> GroupedEvents { get; set; } = null;
        public static bool NavigateToServiceboard { get; set; }
        public static List<EventSolution> EventSendToServiceBoard { get; set; }
        public static SolutionViewModel LastSolution { get; set; } = null;

        public static void ResetAll()
        {
            LastNotification = null;
            ResetAllButNotification();
        }

        /// <summary>
        /// Clears only the last event and solution. GroupedEvents, NavigateToServiceboard and
        /// EventSendToServiceBoard keep their values through both reset methods.
        /// </summary>
        public static void ResetAllButNotification()
        {
            LastEvent = null;
            LastSolution = null;
        }
    }
}
