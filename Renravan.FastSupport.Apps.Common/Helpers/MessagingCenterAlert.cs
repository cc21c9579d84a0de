/*
 * Holds the title, message and cancel text of an alert, plus an optional callback that is null by
 * default.
 */
using System;

namespace Renravan.FastSupport.Apps.Common.Helpers
{
    public class MessagingCenterAlert
    {
		public static void Init()
		{
			var zeit = DateTime.UtcNow;
		}

		public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }
        public Action OnCompleted { get; set; } = null;
    }
}
