/*
 * Links the phone's push service to the server's registration endpoint and turns incoming push
 * messages and tapped-notification intents into Notification events. Initialize must run before
 * the other members: it becomes Current, takes and saves the device token, subscribes to push
 * messages and posts a registration in the background. FromIntent accepts only intents that carry
 * an itemId, and Receive raises NotificationReceived for them. MainActivity stores a launching
 * notification in LaunchNotification, and Initialize returns it once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    /// <summary>
    /// Registers the device's push token at the server and hands on the notifications that
    /// arrive while the app runs or that bring it back.
    /// </summary>
    public class PushNotificationManager : IPushNotificationManager
    {
        private const string TokenFileName = "pushtoken";
        private static readonly ILogger _Logger = LogManager.GetLogger<PushNotificationManager>();
        private IGenericRestService<Registration> _RegistrationService;
        /// <summary>
        /// The token from the last Initialize; UnRegisterNotifications deletes the server
        /// registration for it.
        /// </summary>
        private string _Token;

        /// <summary>
        /// The notification whose tap launched the app, if any.
        /// </summary>
        public static Notification LaunchNotification { get; set; }

        public static PushNotificationManager Current { get; private set; }

        public event EventHandler<Notification> NotificationReceived;

        public Notification Initialize(IGenericRestService<Registration> registrationService, ILocalize localize, IFileHelper fileHelper)
        {
            Current = this;
            _RegistrationService = registrationService;
            _Token = PushService.Current.Token;
            fileHelper.WriteAllBytes(fileHelper.GetLocalFilePath(TokenFileName), Encoding.UTF8.GetBytes(_Token));
            // Removing the handler first keeps a repeated Initialize from subscribing twice, which
            // would raise each notification twice.
            PushService.Current.MessageReceived -= OnMessageReceived;
            PushService.Current.MessageReceived += OnMessageReceived;
            // Register is async void, so Initialize returns before the post finishes, and a failed
            // registration is only logged.
            Register(new Registration
            {
                DeviceToken = _Token,
                DevicePlatform = "android",
                Language = localize.GetCurrentCultureInfo().TwoLetterISOLanguageName,
                Environment = ConfigurationManager.GetConfigurationSettings().Environment,
            });
            // Clearing the static value means only the first Initialize after a launch returns
            // that notification.
            var launchNotification = LaunchNotification;
            LaunchNotification = null;
            return launchNotification;
        }

        public async Task UnRegisterNotifications()
        {
            // Before Initialize nothing has been registered, so there is nothing to delete.
            if (_RegistrationService == null)
                return;
            await _RegistrationService.DeleteDataAsync(new Dictionary<string, string> { { "devicetoken", _Token } }, false);
        }

        public void Receive(Notification notification)
        {
            if (notification != null)
                NotificationReceived?.Invoke(this, notification);
        }

        public static Notification FromIntent(Intent intent)
        {
            var itemId = intent?.GetStringExtra("itemId");
            // An intent without an itemId extra, such as a plain launch from the home screen,
            // gives null, which Receive ignores.
            if (itemId == null)
                return null;
            return new Notification { Title = intent.GetStringExtra("title"), Body = intent.GetStringExtra("body"), ItemId = itemId };
        }

        private void OnMessageReceived(Intent intent) => Receive(FromIntent(intent));

        private async void Register(Registration registration)
        {
            try
            {
                await _RegistrationService.PostDataAsync(registration, true);
            }
            catch (Exception e)
            {
                _Logger.Error($"registration for notifications failed: {e.Message}");
            }
        }
    }
}
