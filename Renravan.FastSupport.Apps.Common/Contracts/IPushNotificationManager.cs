using System;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Model;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IPushNotificationManager
    {
        /// <summary>
        /// Registers the device for notifications; returns the notification that launched the app,
        /// if any.
        /// </summary>
        Notification Initialize(IGenericRestService<Registration> registrationService, ILocalize localize, IFileHelper fileHelper);
        event EventHandler<Notification> NotificationReceived;
        Task UnRegisterNotifications();
    }
}
