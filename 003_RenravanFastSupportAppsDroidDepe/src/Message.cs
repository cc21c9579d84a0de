using Android.App;
using Android.Widget;
using Renravan.FastSupport.Apps.Common.Dependencies;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    public class Message : IMessage
    {
        /// <summary>
        /// This method does nothing, and messages passed here are not shown.
        /// </summary>
        public void ShowMessage(string message, MessageNotificatorOptions options = null)
        {
        }
    }
}
