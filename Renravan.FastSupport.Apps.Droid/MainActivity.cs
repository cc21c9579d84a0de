/*
 * Android entry point that starts Xamarin.Forms and the Prism app with the Android service
 * registrations. On creation it records itself as CurrentActivity, which ActivityManager uses to
 * start viewers. It also keeps any notification in the launch intent for
 * PushNotificationManager.Initialize to return. A later intent goes straight to the running
 * manager.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Prism;
using Prism.Ioc;
using Renravan.FastSupport.Apps.Common;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Droid.Dependencies;
using Xamarin.Forms.Platform.Android;

namespace Renravan.FastSupport.Apps.Droid
{
    /// <summary>
    /// The app's start: sets up Xamarin.Forms and the device information, and hands the
    /// notification a launch or a new intent carries to the push notification manager.
    /// </summary>
    [Activity(Label = "serviceAssist", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static Activity CurrentActivity { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CurrentActivity = this;
            Forms.Init(this, savedInstanceState);
            DeviceInformation.Init(this);
            // Set before LoadApplication so that the value is already in place if the app calls
            // Initialize while it loads.
            PushNotificationManager.LaunchNotification = PushNotificationManager.FromIntent(Intent);
            LoadApplication(new App(new AndroidInitializer()));
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Current is null until Initialize has run, so a notification intent that arrives
            // earlier is dropped.
            PushNotificationManager.Current?.Receive(PushNotificationManager.FromIntent(intent));
        }
    }

    /// <summary>
    /// Registers the Android implementations of the app's platform services.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        /// <summary>
        /// Every service is registered as a singleton, so each resolve of an interface returns the
        /// same instance for the app's lifetime.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IAuthenticationService, AzureAuthentication>();
            containerRegistry.RegisterSingleton<IFileHelper, FileHelper>();
            containerRegistry.RegisterSingleton<ILocalize, Localize>();
            containerRegistry.RegisterSingleton<ILogging, Logging>();
            containerRegistry.RegisterSingleton<IVersionInfo, VersionInfo>();
            containerRegistry.RegisterSingleton<IDeviceInformation, DeviceInformation>();
            containerRegistry.RegisterSingleton<IOpenServiceBoardApp, OpenServiceBoardApp>();
            containerRegistry.RegisterSingleton<IPushNotificationManager, PushNotificationManager>();
            containerRegistry.RegisterSingleton<IActivityManager, ActivityManager>();
        }
    }
}
