/*
 * Runs the startup screen: the constructor picks the environment from the build type, signs out
 * and resets stored state when the saved environment belongs to the other build, and subscribes to
 * connection changes so a signed-in user is sent on to the main page once online. DemoCommand and
 * LoginCommand both save the environment, apply its settings and initialize authentication before
 * leaving the page, with IsBusy blocking a second run. A sign-in that finds no user profile is
 * undone. SwitchSystemCommand counts taps against a timer to flip between Integration and
 * Production.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Properties;
using System;
using System.Windows.Input;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Common.Dependencies;
using System.Threading;
using Prism.Mvvm;
using Xamarin.Forms;
using System.Timers;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    /// <summary>
    /// View model for the startup screen: demo entry, sign-in, and a hidden switch between
    /// environments.
    /// </summary>
    public class StartupPageViewModel : PageViewModelBase

    {
        #region Constructor

        /// <summary>
        /// The network handler is attached before SetApplicationEnvironment runs, so a connection
        /// change raised during the environment check already reaches the handler.
        /// </summary>
        public StartupPageViewModel(IApplicationStateService applicationStateService, IAuthenticationService authenticationService
             , IErrorHandler errorHandler, INetworkManager networkManager, IPushNotificationManager pushNotificationManager, IDeviceInformation deviceInformation, IAuthorizationService authorizationService, IDatabaseManager databaseManager)
        {
            // Store builds default to Production and all other builds to Integration. DevMode
            // shows when Integration is active.
            if (PossibleApplicationEnvironment() == ApplicationEnvironment.Integration)
            {
                DevMode = true;
            }
            else
            {
                DevMode = false;
            }

            _DatabaseManager = databaseManager;
            _AuhtorizationService = authorizationService;
            _AuthenticationService = authenticationService;
            _ErrorHandler = errorHandler;
            _ApplicationStateService = applicationStateService;
            _PushNotificationManager = pushNotificationManager;
            _DeviceInformation = deviceInformation;
            _NetworkManager = networkManager;
            // When the connection returns and the user is already signed in, it moves on to the
            // main page.
            _NetworkManager.ConnectionStateChanged += async (e, s) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The bound NoActiveInternetConnection has no backing field, so this
                    // notification is the only way the view learns the connection changed.
                    OnPropertyChanged(nameof(NoActiveInternetConnection));
                });
                // This reads IsConnected directly rather than waiting for the queued notification,
                // so the decision does not depend on the main thread having run it.
                if (!NoActiveInternetConnection && _ApplicationStateService.Current.IsLoggedIn)
                {
                    // The cast assumes Application.Current is this project's App type.
                    await ((App)Xamarin.Forms.Application.Current).SwitchToMainPage();
                }
            };
            // SetApplicationEnvironment is async void and not awaited. When no reset is needed it
            // contains no await, so Environment is set before the constructor returns. When a
            // reset is needed, Environment is set only after the logout and reset calls finish.
            SetApplicationEnvironment();
        }
        /// <summary>
        /// This overload leaves _DeviceInformation null; on Android, LoginCommand would throw
        /// through it.
        /// </summary>
        public StartupPageViewModel(IApplicationStateService applicationStateService, IAuthenticationService authenticationService
            , IErrorHandler errorHandler, INetworkManager networkManager, IPushNotificationManager pushNotificationManager, IAuthorizationService authorizationService, IDatabaseManager databaseManager)
        {
            if (PossibleApplicationEnvironment() == ApplicationEnvironment.Integration)
            {
                DevMode = true;
            }
            else
            {
                DevMode = false;
            }
            _DatabaseManager = databaseManager;
            _AuhtorizationService = authorizationService;
            _AuthenticationService = authenticationService;
            _ErrorHandler = errorHandler;
            _ApplicationStateService = applicationStateService;
            _PushNotificationManager = pushNotificationManager;
            _NetworkManager = networkManager;
            // Same handler as the other constructor: refresh the bound flag, then move on if
            // online and signed in.
            _NetworkManager.ConnectionStateChanged += async (e, s) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged(nameof(NoActiveInternetConnection));
                });
                if (!NoActiveInternetConnection && _ApplicationStateService.Current.IsLoggedIn)
                {
                    await ((App)Xamarin.Forms.Application.Current).SwitchToMainPage();
                }
            };
            SetApplicationEnvironment();
        }
        #endregion

        #region Methods

        /// <summary>
        /// If the stored environment is not NotSet, not Demo, and differs from the build's
        /// environment, it signs out and resets state. Unregistering and logout only happen while
        /// online. Then the build's environment is set.
        /// </summary>
        private async void SetApplicationEnvironment()
        {
            // Example: a non-store build stores Production and computes Integration, so the
            // condition is true and state is reset. A stored Demo or NotSet skips the reset, but
            // the next line still replaces it with the build's environment.
            if (_ApplicationStateService.Current.Environment != ApplicationEnvironment.NotSet && _ApplicationStateService.Current.Environment != ApplicationEnvironment.Demo && _ApplicationStateService.Current.Environment != PossibleApplicationEnvironment())
            {
                if (_ApplicationStateService.Current.IsLoggedIn && this._NetworkManager.IsConnected())
                {
                    await _PushNotificationManager.UnRegisterNotifications();
                    await _AuthenticationService.Logout();
                }
                // Reset runs whether or not the device is online; only the server-side unregister
                // and logout need a connection.
                await _ApplicationStateService.Reset();
            }
            _ApplicationStateService.Current.Environment = PossibleApplicationEnvironment();
        }


        /// <summary>
        /// Each read of these properties builds a new Command object.
        /// </summary>
        public ICommand DemoCommand { get { return new Xamarin.Forms.Command(DemoCommandExecute); } }
        public ICommand SwitchSystemCommand { get { return new Xamarin.Forms.Command(SwitchSystemCommandExecute); } }
        public ICommand LoginCommand { get { return new Xamarin.Forms.Command(LoginCommandExecute); } }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool DevMode
        {
            get
            {
                return _DevMode;

            }
            set
            {
                _DevMode = value;
                OnPropertyChanged();
            }
        }
        public bool ShowAuthorizationFailed
        {
            get
            {
                return _ShowAuthorizationFailed;

            }
            private set
            {
                _ShowAuthorizationFailed = value;
                OnPropertyChanged();
            }
        }
        public bool ShowLoginFailed
        {
            get
            {
                return _ShowLoginFailed;

            }
            private set
            {
                _ShowLoginFailed = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Computed on each read from the network manager.
        /// </summary>
        public bool NoActiveInternetConnection
        {
            get
            {
                return !_NetworkManager.IsConnected();

            }
        }

        /// <summary>
        /// Five taps within a 3-second window, which starts at the first tap, switch between
        /// Integration and Production. Demo and NotSet are not changed.
        /// </summary>
        public void SwitchSystemCommandExecute()
        {
            // The timer starts only on the first tap of a window. Example: taps at 0, 1, 2, 2.5
            // and 2.9 seconds: the fifth tap switches environments and sets the count to 0, and
            // the timer from 0 seconds still fires at 3 seconds and sets it to 0 again. Four taps
            // before 3 seconds are simply discarded.
            if (_SwitchSystemTaps == 0)
            {
                Device.StartTimer(TimeSpan.FromSeconds(3), new Func<bool>(ResetCounter));
            }

            _SwitchSystemTaps++;
            if (_SwitchSystemTaps == 5)
            {
                // The new environment is written to the in-memory state only; it is saved later by
                // PersistToDiskAsync in the demo or login path.
                switch (_ApplicationStateService.Current.Environment)
                {
                    case ApplicationEnvironment.Integration:
                        _ApplicationStateService.Current.Environment = ApplicationEnvironment.Production;
                        DevMode = false;
                        break;
                    case ApplicationEnvironment.Production:
                        _ApplicationStateService.Current.Environment = ApplicationEnvironment.Integration;
                        DevMode = true;
                        break;
                }
                _SwitchSystemTaps = 0;
            }
        }
        /// <summary>
        /// Returning false stops the timer after one run.
        /// </summary>
        public bool ResetCounter()
        {
            _SwitchSystemTaps = 0;
            return false;
        }

        /// <summary>
        /// The environment is saved before the settings are applied and authentication is
        /// initialized, because both depend on it.
        /// </summary>
        private async void DemoCommandExecute(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;

                // Demo replaces whatever environment the constructor or tap switch chose, and that
                // choice is saved before the settings are read from it.
                _ApplicationStateService.Current.Environment = ApplicationEnvironment.Demo;
                await _ApplicationStateService.PersistToDiskAsync(null);
                ConfigurationManager.SetSettingsFromAppEnvironment(_ApplicationStateService.Current.Environment);

                // Initialize comes after SetSettingsFromAppEnvironment so authentication picks up
                // the demo settings.
                _AuthenticationService.Initialize();
                await ((App)Xamarin.Forms.Application.Current).SwitchToMainPage();
            }
            catch (Exception ex)
            {
                _ErrorHandler.HandleError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <returns>Returns a possible application environment</returns>
        private static ApplicationEnvironment PossibleApplicationEnvironment()
        {
            // Store builds always target Production; every other build targets Integration.
            if (App.IsAppStore)
            {
                return ApplicationEnvironment.Production;
            }
            return ApplicationEnvironment.Integration;
        }
        /// <summary>
        /// On Android, sign-in needs Chrome Custom Tabs; without them it returns quietly and the
        /// finally block clears the busy flag.
        /// </summary>
        private async void LoginCommandExecute(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                // IsBusy is set before any await, so a second tap that arrives while this call is
                // awaiting returns at the check above.
                IsBusy = true;

                ((App)Xamarin.Forms.Application.Current)._LoginStarted = true;

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (!_DeviceInformation.IsChromeCustomTabsSupported())
                    {
                        return;
                    }
                }

                // Unlike Demo, sign-in keeps the environment already chosen by the constructor or
                // the tap switch and only saves it.
                await _ApplicationStateService.PersistToDiskAsync(null);
                ConfigurationManager.SetSettingsFromAppEnvironment(_ApplicationStateService.Current.Environment);

                _AuthenticationService.Initialize();
                // Login returns an int, compared with the LoginResult.Success value and with the
                // literal 2.
                var loginResult = await _AuthenticationService.Login();

                // A result of 1 (success) continues to the profile check, 2 shows the failure
                // message, and any other value returns with no message.
                if (loginResult == (int)LoginResult.Success)
                {
                    // Authorization is initialized only after a successful login, right before the
                    // profile lookup that needs the signed-in email address.
                    _AuhtorizationService.Initialize();
                    var cancelToken = new CancellationTokenSource();
                    // A missing profile undoes the whole sign-in: logout, state reset, and local
                    // database cleared.
                    if (await _AuhtorizationService.GetUserProfileAsync(_ApplicationStateService.Current.EmailAddress, cancelToken.Token))
                    {
                        ((App)Xamarin.Forms.Application.Current)._LoginStarted = false;
                        await ((App)Xamarin.Forms.Application.Current).SwitchToMainPage();
                    }
                    else
                    {
                        ((App)Xamarin.Forms.Application.Current)._LoginStarted = false;
                        // The reset state keeps the environment in use, so the next Login applies
                        // the same settings.
                        var environment = _ApplicationStateService.Current.Environment;
                        await _AuthenticationService.Logout();
                        await _ApplicationStateService.Reset();
                        _ApplicationStateService.Current.Environment = environment;
                        // The local database is cleared last, after the state reset and the
                        // restored environment, so no data from the rejected account is left
                        // behind.
                        await _DatabaseManager.ClearDbAsync();
                        ShowLoginFailed = true;
                        return;
                    }
                }
                else if (loginResult == 2)
                {
                    ShowLoginFailed = true;
                }
                return;
            }
            catch (Exception ex)
            {
                // A failed sign-in shows the same failure message as a rejected one; the error is
                // logged through the static logger and also passed to the error handler.
                ShowLoginFailed = true;
                IsBusy = false;
                ((App)Xamarin.Forms.Application.Current)._LoginStarted = false;
                _Logger.Error(ex.ToString());
                _ErrorHandler.HandleError(ex);
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so the busy
                // flag and _LoginStarted are always cleared at the end.
                IsBusy = false;
                ((App)Xamarin.Forms.Application.Current)._LoginStarted = false;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// A single static logger shared by every instance of this view model.
        /// </summary>
        static readonly ILogger _Logger = LogManager.GetLogger<StartupPageViewModel>();



        private bool _DevMode = false;
        private readonly IApplicationStateService _ApplicationStateService;
        private readonly IAuthenticationService _AuthenticationService;
        private readonly IAuthorizationService _AuhtorizationService;
        private readonly IErrorHandler _ErrorHandler;
        private readonly INetworkManager _NetworkManager;
        private readonly IPushNotificationManager _PushNotificationManager;
        private readonly IDeviceInformation _DeviceInformation;
        private readonly IDatabaseManager _DatabaseManager;

        /// <summary>
        /// Tap count within the current 3-second window; set back to 0 by ResetCounter or by the
        /// fifth tap.
        /// </summary>
        private int _SwitchSystemTaps = 0;
        private bool _ShowAuthorizationFailed;
        private bool _ShowLoginFailed;

        #endregion
    }
}
