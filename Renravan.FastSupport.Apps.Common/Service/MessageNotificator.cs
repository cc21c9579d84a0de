/*
 * Forwards a message and its options to the platform IMessage implementation from
 * DependencyService; if Get returns null, nothing happens.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class MessageNotificator : IMessageNotificator
    {
        public void ShowMessage(string message, MessageNotificatorOptions options)
        {
            DependencyService.Get<IMessage>()?.ShowMessage(message, options);
        }
    }
}
