/*
 * Reports whether Chrome offers a Custom Tabs service by asking the package manager which services
 * answer that action within the Chrome package. The package manager comes from the activity stored
 * by the static Init, so Init must run before the check.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Renravan.FastSupport.Apps.Common.Dependencies;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    public class DeviceInformation : IDeviceInformation
    {
        private const string ServiceAction = "android.support.customtabs.action.CustomTabsService";
        private const string ChromePackage = "com.android.chrome";
        private static MainActivity _MainActivity;

        #region Singleton

        public static void Init(MainActivity mainActivity)
        {
            _MainActivity = mainActivity;
        }

        #endregion

        public bool IsChromeCustomTabsSupported()
        {
            var serviceIntent = new Intent(ServiceAction);
            // Limits resolution to Chrome, so another browser's Custom Tabs service does not
            // count.
            serviceIntent.SetPackage(ChromePackage);
            IList<ResolveInfo> resolveInfos =
                _MainActivity.PackageManager.QueryIntentServices(serviceIntent, 0);

            // A null or empty list means unsupported.
            return ((resolveInfos != null) && (resolveInfos.Count != 0));
        }
    }
}
