/*
 * View model for the settings page. It shows the current user, the app version and a summary of
 * the configuration. Three preferences are read from the shared application state, and each later
 * change is written back and persisted. Commands open the privacy policy, the terms of use and the
 * log file in the full-screen document page by passing a "filepath" parameter, except for the
 * Android privacy policy path. Logout clears the stored state and the database before returning to
 * the startup page.
 */
using System;
using System.Windows.Input;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Properties;
using Prism.Navigation;
using Xamarin.Forms;
using INavigationService = Prism.Navigation.INavigationService;
using Renravan.FastSupport.Apps.Common.Dependencies;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class SettingsPageViewModel : PageViewModelBase
    {
        #region Fields
        private readonly IApplicationStateService _ApplicationStateService;
        private readonly IDatabaseManager _DatabaseManager;
        private readonly IAuthenticationService _AuthenticationService;
        private readonly INavigationService _NavigationService;
        private readonly IPushNotificationManager _PushNotificationManager;
        private readonly IErrorHandler _ErrorHandler;
        private readonly ILogging _Logger;
        private readonly IFileHelper _FileHelper;
        /// <summary>
        /// Stays null when the second constructor is used. ShowPrivacyPolicyExecute checks for that
        /// before using it.
        /// </summary>
        private readonly IActivityManager _ActivityManager;
        private readonly IVersionInfo _VersionInfo;
        #endregion
        public SettingsPageViewModel(
            IApplicationStateService applicationStateService,
            IDatabaseManager databaseManager,
            IAuthenticationService authenticationService,
            INavigationService navigationService,
            IErrorHandler errorHandler,
            IPushNotificationManager pushNotificationManager,
            IFileHelper fileHelper,
            ILocalize localize,
            ILogging logging,
            IActivityManager activityManager,
            IVersionInfo versionInfo
            )
        {
            _FileHelper = fileHelper;
            _ApplicationStateService = applicationStateService;
            _DatabaseManager = databaseManager;
            _AuthenticationService = authenticationService;
            _NavigationService = navigationService;
            _ErrorHandler = errorHandler;
            _PushNotificationManager = pushNotificationManager;
            _Logger = logging;
            _ActivityManager = activityManager;
            _VersionInfo = versionInfo;

            // Current is dereferenced without a null check, so the application state must be
            // loaded before this page is built.
            CurrentUser = _ApplicationStateService.Current.Username;
            // A null or empty username is shown as "Demo".
            if (string.IsNullOrEmpty(CurrentUser))
                CurrentUser = "Demo";
            // These assignments go through the property setters, so each one also writes back to
            // Current and starts a PersistToDiskAsync. Building the page saves the state three
            // times.
            LoadItemsCount = _ApplicationStateService.Current.LoadItemsCount;
            ShowClosedEvents = _ApplicationStateService.Current.ShowClosedEvents;
            ShowTapioNameValue = _ApplicationStateService.Current.ShowTapioNameInstead;

            // Any German culture, such as de-DE or de-AT, gets PrivacyPolicy.pdf. Every other
            // language gets PrivacyPolicyEn.pdf.
            if (localize.GetCurrentCultureInfo().TwoLetterISOLanguageName == "de")
                PrivacyPolicyFileName = "PrivacyPolicy.pdf";
            else
                PrivacyPolicyFileName = "PrivacyPolicyEn.pdf";
        }

        /// <summary>
        /// This overload takes no IActivityManager, so _ActivityManager stays null and the privacy
        /// policy opens in the full-screen page, as on the other platforms.
        /// </summary>
        public SettingsPageViewModel(
            IApplicationStateService applicationStateService,
            IDatabaseManager databaseManager,
            IAuthenticationService authenticationService,
            INavigationService navigationService,
            IErrorHandler errorHandler,
            IPushNotificationManager pushNotificationManager,
            IFileHelper fileHelper,
            ILocalize localize,
            ILogging logging,
            IVersionInfo versionInfo
            )
        {
            // The body matches the first constructor except for the activity manager. A change to
            // one constructor needs the same change in the other.
            _FileHelper = fileHelper;
            _ApplicationStateService = applicationStateService;
            _DatabaseManager = databaseManager;
            _AuthenticationService = authenticationService;
            _NavigationService = navigationService;
            _ErrorHandler = errorHandler;
            _PushNotificationManager = pushNotificationManager;
            _Logger = logging;
            _VersionInfo = versionInfo;

            CurrentUser = _ApplicationStateService.Current.Username;
            if (string.IsNullOrEmpty(CurrentUser))
                CurrentUser = "Demo";
            LoadItemsCount = _ApplicationStateService.Current.LoadItemsCount;
            ShowClosedEvents = _ApplicationStateService.Current.ShowClosedEvents;
            ShowTapioNameValue = _ApplicationStateService.Current.ShowTapioNameInstead;

            if (localize.GetCurrentCultureInfo().TwoLetterISOLanguageName == "de")
                PrivacyPolicyFileName = "PrivacyPolicy.pdf";
            else
                PrivacyPolicyFileName = "PrivacyPolicyEn.pdf";
        }
        /// <summary>
        /// The version string is fetched from _VersionInfo on every read.
        /// </summary>
        public string VersionNumberString => _VersionInfo.VersionInfoString();
        public int LoadItemsCount
        {
            get => GetValue<int>();
            set
            {
                SetValue(value);
                // Copying the value into Current makes it survive restarts. PersistToDiskAsync is
                // not awaited, so the setter returns before the write finishes.
                _ApplicationStateService.Current.LoadItemsCount = value;
                _ApplicationStateService.PersistToDiskAsync();
            }
        }

        public string Settings
        {
            get
            {
                // The configuration is read again on each access. The four values are joined with
                // " | " for display.
                var configSettings = ConfigurationManager.GetConfigurationSettings();
                return
                    $"RestServiceBaseUrl: {configSettings.RestServiceBaseUrl} | AuthorityBase: {configSettings.AuthorityBase} | Environment: {configSettings.Environment} | IOSRedirectUri: {configSettings.IOSRedirectUri}";
            }
        }

        public string CurrentUser
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        /// <summary>
        /// Unlike the other settings, this flag is kept only in the view model. It is neither
        /// persisted nor passed to the push notification manager.
        /// </summary>
        public bool AreNotificationsActive
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
            }
        }
        public bool ShowClosedEvents
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                _ApplicationStateService.Current.ShowClosedEvents = value;
                _ApplicationStateService.PersistToDiskAsync();
            }
        }
        public bool ShowTapioNameValue
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                _ApplicationStateService.Current.ShowTapioNameInstead = value;
                _ApplicationStateService.PersistToDiskAsync();
            }
        }

        /// <summary>
        /// These properties create a new Command each time they are read.
        /// </summary>
        public ICommand ShowPrivacyPolicy => new Command(ShowPrivacyPolicyExecute);
        public ICommand ShowTermsOfUse => new Command(ShowTermsOfUseExecute);

        public ICommand ShowLogFile => new Command(ShowLogFileExecute);

        private void ShowLogFileExecute()
        {
            // The log file name is resolved to a full local path by the file helper before it is
            // passed on. The NavigateAsync call below is not awaited.
            var path = _FileHelper.GetLocalFilePath("Write.txt");
            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("filepath", path);
            _NavigationService.NavigateAsync(nameof(Views.DocumentFullscreenPage), navParams);
        }

        /// <summary>
        /// Set once by either constructor from the current language.
        /// </summary>
        private readonly string PrivacyPolicyFileName;
        private void ShowPrivacyPolicyExecute()
        {
            // Unlike the log file, the policy path is a bare file name and is not resolved through
            // the file helper.
            var path = PrivacyPolicyFileName;
            // On Android the embedded policy file is handed to an external viewer; other platforms,
            // or an instance without an activity manager, show it in the full-screen page.
            if (Device.RuntimePlatform == Device.Android && _ActivityManager != null)
            {
                _ActivityManager.ShowEmbeddedFileExternally(path);
            }
            else
            {
                NavigationParameters navParams = new NavigationParameters();
                navParams.Add("filepath", path);
                _NavigationService.NavigateAsync(nameof(Views.DocumentFullscreenPage), navParams);
            }
        }
        private void ShowTermsOfUseExecute()
        {
            NavigationParameters navParams = new NavigationParameters();
            // The terms are opened by passing the LinkToTerms resource string as the "filepath"
            // value.
            var path = Properties.resources.LinkToTerms;
            navParams.Add("filepath", path);
            _NavigationService.NavigateAsync(nameof(Views.DocumentFullscreenPage), navParams);
        }
        public ICommand LogoutCommand => new Command(OnLogout);

        /// <summary>
        /// Runs the logout steps in a fixed order under IsBusy: navigation data first, then push
        /// and authentication logout when not in demo mode, then application state, database, and
        /// navigation.
        /// </summary>
        private async void OnLogout()
        {
            try
            {
                IsBusy = true;
                StoreNavigationData.ResetAll();
                if (_ApplicationStateService.Current.Environment !=
                    ApplicationEnvironment.Demo)
                {
                    // Demo sessions never registered with these services, so they skip both calls.
                    await _PushNotificationManager.UnRegisterNotifications();
                    await _AuthenticationService.Logout();
                }

                await _ApplicationStateService.Reset();
                await _DatabaseManager.ClearDbAsync();
                // The leading slash makes Prism navigate absolutely, which replaces the navigation
                // stack. Back navigation cannot return to the settings page.
                await _NavigationService.NavigateAsync("/StartupPage");
            }
            catch (Exception e)
            {
                // Any failing step sends the error to the handler and skips the steps after it.
                // IsBusy is still cleared.
                _ErrorHandler.HandleError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
