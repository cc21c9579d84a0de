/*
 * Contract asking whether the device supports Chrome Custom Tabs.
 */
namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public interface IDeviceInformation
    {
        bool IsChromeCustomTabsSupported();
    }
}
