/*
 * Opens an external service app through its URI scheme, passing an escaped machine and problem
 * description. When the app's package is not installed, it shows a dialog whose Yes button opens
 * the store page, and it returns false at once. OpenServiceBoardAppOnDevice stores the application
 * context that CanOpenServiceBoard reads. If that property is read before the context is set, its
 * general catch leaves the result false. A separate yes/no dialog raises UserRespondedToCloseEvent
 * through CloseEvent.
 */
using Android.Support.V7.App;
using Renravan.FastSupport.Apps.Common.Dependencies;
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Common.Properties;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    public class OpenServiceBoardApp : AppCompatActivity, IOpenServiceBoardApp
    {
        private readonly string _ServiceBoardPackageName = "com.tapio.serviceboard";
        private readonly string _ServiceBoardAppUrl = "tapio-serviceboard://";
        private readonly string _ServiceBoardAppStoreUrl = "https://play.google.com/store/apps/details?id=com.tapio.serviceboard";
        /// <summary>
        /// Reassigned to the application context on every call to OpenServiceBoardAppOnDevice.
        /// </summary>
        private Context Context;
        private static readonly ILogger _Logger = LogManager.GetLogger<OpenServiceBoardApp>();

        public event EventHandler UserRespondedToCloseEvent;


        public async Task<bool> OpenServiceBoardAppOnDevice(string machine, string service)
        {
            //start Servicboard App
            //param: Seriennummer
            //param: Problemtext

            Context = Android.App.Application.Context;

            // The dialog does not block the method; false is returned as soon as the dialog is
            // shown.
            if (!await CanOpenServiceBoard)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(MainActivity.CurrentActivity);
                builder.SetTitle(resources.ServiceBoardNotInstalled);
                builder.SetMessage(resources.ServiceBoardNotInstalledDescription);
                builder.SetPositiveButton(resources.Yes,
                delegate
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(_ServiceBoardAppStoreUrl);
                    Intent intent = new Intent(Intent.ActionView, uri);
                    // Starting an activity from the application context needs a new task.
                    intent.AddFlags(ActivityFlags.NewTask);
                    // Runs when the user taps Yes, using the context saved at the start of the
                    // call.
                    Context.StartActivity(intent);
                });
                builder.SetNegativeButton(Common.Properties.resources.Cancel,
                delegate { builder.Dispose(); });
                builder.Create().Show();
                return false;
            }

            // Escaping keeps spaces, '&' and '=' from breaking the query; "Spindle & motor"
            // becomes "Spindle%20%26%20motor".
            string problemescaped = System.Uri.EscapeDataString(service);
            string machineescaped = System.Uri.EscapeDataString(machine);
            string servicepartnerid = System.Uri.EscapeDataString("<service-partner-id>");
            Android.Net.Uri uri2Serviceboard = Android.Net.Uri.Parse("tapio-serviceboard://createServiceCase?"
                + "servicePartnerId=" + servicepartnerid + "&machine=" + machineescaped + "&problemDescription=" + problemescaped);
            try
            {
                bool started = false;
                // Set before the launch attempt and left set even when no activity handles the
                // URI.
                StoreNavigationData.NavigateToServiceboard = true;
                try
                {
                    Intent intent = new Intent(Intent.ActionView, uri2Serviceboard);
                    intent.AddFlags(ActivityFlags.NewTask);
                    Context.StartActivity(intent);
                    started = true;
                }
                catch (ActivityNotFoundException)
                {
                    started = false;
                }

                // False only when no activity resolves the URI; other errors are logged by the
                // outer catch and also give false.
                return started;
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Yes raises the close event; No only disposes the builder.
        /// </summary>
        public void ShouldCloseEventAfterServiceBoardAlert()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(MainActivity.CurrentActivity);
            builder.SetTitle(resources.CloseEvent);
            builder.SetMessage(resources.CloseEventText);
            builder.SetPositiveButton(resources.Yes,
            delegate
            {
                CloseEvent();               
            });
            builder.SetNegativeButton(resources.No,
            delegate { builder.Dispose(); });
            builder.Create().Show();
        }

        public void CloseEvent()
        {
            // Raised with a null sender and empty arguments.
            UserRespondedToCloseEvent(null, new EventArgs());
        }

        public Task<bool> CanOpenServiceBoard
        {
            get
            {
                bool exists = false;
                try
                {
                    // Used purely as an existence check: this throws NameNotFoundException when
                    // the package is not installed.
                    Context.PackageManager.GetPackageGids(_ServiceBoardPackageName);
                    exists = true;
                }
                catch (PackageManager.NameNotFoundException e)
                {
                    exists = false;
                }
                catch (Exception e)
                {
                }
                // The check runs synchronously; the Task only wraps an already computed result.
                return Task.FromResult(exists);
            }
        }


    }
}
