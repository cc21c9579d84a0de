/*
 * Holds a notification's title, body and item id. ToString joins them, and any null value shows as
 * empty text.
 */
namespace Renravan.FastSupport.Apps.Common.Contracts
{
	public class Notification
	{
		public string Title { get; set; }
		public string Body { get; set; }
		public string ItemId { get; set; }

		override public string ToString()
		{
			return "Title: " + Title
				+ " | Body: " + Body
				+ " | ItemId: " + ItemId;
		}
	}
}
