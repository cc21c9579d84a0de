// Stand-in for the phone's push messaging service: it gives the app a device token and delivers a
// pushed notification (title, body, item id): to the running app's receiver while the app is in
// the foreground, else to the phone's notification list, from where a tap brings the app back with
// the notification's data in the intent.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;

namespace Android
{
    public class PushService
    {
        public static PushService Current => Phone.Current.Push;

        public List<Intent> Notifications { get; } = new List<Intent>();

        /// <summary>
        /// The token of this installation, made on first use.
        /// </summary>
        public string Token
        {
            get
            {
                var path = Path.Combine(Phone.Current.DataFolder, ".push-token");
                if (!File.Exists(path))
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path);
            }
        }

        /// <summary>
        /// The app's receiver for notifications that arrive while it is in the foreground.
        /// </summary>
        public event Action<Intent> MessageReceived;

        public void Send(string title, string body, string itemId)
        {
            var intent = new Intent("com.google.firebase.MESSAGING_EVENT")
                .PutExtra("title", title).PutExtra("body", body).PutExtra("itemId", itemId);
            if (Phone.Current.InForeground && MessageReceived != null)
                MessageReceived(intent);
            else
                Notifications.Add(intent);
        }
    }
}
