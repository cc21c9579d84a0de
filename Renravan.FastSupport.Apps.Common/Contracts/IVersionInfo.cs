/*
 * Contract giving the app's build number, version number and version text.
 */
namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IVersionInfo
    {
        string GetBuildNumber();
        string GetVersionNumber();
        string VersionInfoString();
    }
}
