/*
 * Contract for showing a message with optional display options, like IMessageNotificator.
 */
namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public interface IMessage
    {
        void ShowMessage(string message, MessageNotificatorOptions options = null);
    }
}
