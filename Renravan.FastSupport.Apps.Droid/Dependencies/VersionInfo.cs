/*
 * Reads this app's own package info from the package manager. The version code serves as the build
 * number and the version name as the version number, and the two are combined into a single
 * display string.
 */
using Renravan.FastSupport.Apps.Common.Contracts;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{

    class VersionInfo : IVersionInfo
    {
        public string GetBuildNumber()
        {
            //get package-specific (Ad Hoc, Store) version info
            return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionCode.ToString();
        }

        public string GetVersionNumber()
        {
            //get package-specific (Ad Hoc, Store) version info
            return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
        }

        public string VersionInfoString()
        {
            // A version name of 1.2.3 and a code of 45 give "1.2.3(45)".
            return GetVersionNumber() + "(" + GetBuildNumber() + ")";
        }
    }
}
