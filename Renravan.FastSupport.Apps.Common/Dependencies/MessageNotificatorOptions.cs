/*
 * An empty options class with no members.
 */
namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public class MessageNotificatorOptions
    {
    }
}
