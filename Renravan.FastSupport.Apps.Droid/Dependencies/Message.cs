using Android.App;
using Android.Widget;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Xamarin.Forms;

[assembly: Dependency(typeof(Renravan.FastSupport.Apps.Droid.Dependencies.Message))]

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    public class Message : IMessage
    {
        /// <summary>
        /// Shows the message as a toast; the options are not used.
        /// </summary>
        public void ShowMessage(string message, MessageNotificatorOptions options = null)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }
    }
}
