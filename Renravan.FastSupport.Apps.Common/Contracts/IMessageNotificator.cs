/*
 * Contract for showing the user a message, with optional display options.
 */
using Renravan.FastSupport.Apps.Common.Dependencies;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IMessageNotificator
    {
        void ShowMessage(string message, MessageNotificatorOptions options = null);
    }
}
