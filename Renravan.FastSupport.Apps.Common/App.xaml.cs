/*
 * Boots the app with Prism on Xamarin.Forms and decides which page the user lands on.
 * RegisterTypes fills the container. OnInitialized then loads the saved application state and
 * checks connectivity, and either sends the user to StartupPage (clearing local data where needed)
 * or validates the stored email before calling SwitchToMainPage. SwitchToMainPage configures the
 * environment, initializes the auth services, starts loading events and wires push notifications.
 * OnResume and OnSleep read and reset flags in the static StoreNavigationData to redirect the user
 * when the app returns to the foreground.
 */
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Common.Service;
using Renravan.FastSupport.Apps.Common.ViewModels;
using Renravan.FastSupport.Apps.Common.Views;
using Renravan.FastSupport.Apps.Model;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Helpers;
using Microsoft.Identity.Client;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Renravan.FastSupport.Apps.Common
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// One static logger shared by every App instance, used here for the start and end markers
        /// of OnInitialized.
        /// </summary>
        private static readonly ILogger _AppLogger = LogManager.GetLogger<App>();

        /// <summary>
        /// These are assigned in OnInitialized. OnResume reads _ApplicationstateService, so it
        /// depends on OnInitialized having resolved it; the offline branch returns only after that
        /// assignment.
        /// </summary>
        private INetworkManager _NetworkManager;
        private INavigationService _NavigationService;
        private IApplicationStateService _ApplicationstateService;

        /// <summary>
        /// Public so other code can set it. While it is true, OnResume skips every redirect.
        /// </summary>
        public bool _LoginStarted;

        public static bool IsAppStore { get; set; }

        /// <summary>
        /// For the (uwp) login - to get the calling parent.
        /// There was an error - activity is null. Please make sure:1. This method is called from the main UI thread (call it from Activity.OnResume for example). 2. The Activity is still valid, not destroyed.
        /// https://stackoverflow.com/questions/39615368/microsoft-account-identify-once-again/39706645#39706645
        /// https://azure.microsoft.com/en-gb/resources/samples/active-directory-xamarin-native-v2/
        /// </summary>
        public static UIParent UiParent = null;

        public App(IPlatformInitializer platformInitializer = null) : base(platformInitializer)
        {
        }

        /// <summary>
        /// Registers the shared services and the pages for navigation; the platform initializer
        /// has registered the platform's classes before this runs.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons share one instance for the app's lifetime. The state loaded from disk in
            // OnInitialized is therefore the same object that SwitchToMainPage and OnResume read
            // later.
            containerRegistry.RegisterSingleton<IFileSystemService, FileSystemServiceJson>();
            containerRegistry.RegisterSingleton<IApplicationStateService, ApplicationStateServiceJson>();
            containerRegistry.RegisterSingleton<IDatabaseManager, DatabaseManager>();
            containerRegistry.RegisterSingleton<INetworkManager, NetworkManager>();
            containerRegistry.RegisterSingleton<IAuthorizationService, AuthorizationService>();
            containerRegistry.RegisterSingleton<EventDataProvider>();
            // Plain Register gives a new instance on each Resolve, so every Container.Resolve call
            // below gets its own repository or rest service.
            containerRegistry.Register<IGenericRepository<Event>, GenericRepository<Event>>();
            containerRegistry.Register<IGenericRestService<Event>, GenericRestService<Event>>();
            containerRegistry.Register<IGenericRestService<Subsciptions>, GenericRestService<Subsciptions>>();
            containerRegistry.Register<IGenericRestService<Registration>, GenericRestService<Registration>>();
            containerRegistry.Register<IFeedbackRestService, FeedbackRestService>();
            containerRegistry.Register<IDocumentRestService, DocumentRestService>();
            containerRegistry.Register<IAttachementManager, AttachementManager>();
            containerRegistry.Register<IErrorHandler, ErrorHandler>();
            containerRegistry.Register<IMessageNotificator, MessageNotificator>();

            // The registered page names are the strings passed to NavigateAsync; using nameof at
            // the call sites keeps them in step with these registrations.
            containerRegistry.RegisterForNavigation<EmptyPage>();
            containerRegistry.RegisterForNavigation<StartupPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<EventsPage>();
            containerRegistry.RegisterForNavigation<MachinesPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<SolutionsPage>();
            containerRegistry.RegisterForNavigation<SolutionPage>();
            containerRegistry.RegisterForNavigation<DocumentFullscreenPage>();
        }

        /// <summary>
        /// After the Dependency Injection is activated.
        /// </summary>
        protected override async void OnInitialized()
        {
            _AppLogger.Debug("OnInitialized Start");

            Xamarin.Forms.Internals.Log.Listeners.Add(new DelegateLogListener((category, message) =>
           {
            }));

            // Styles etc.
            InitializeComponent();

            // A workaround - to initialize the DataStore.
            await base.NavigationService.NavigateAsync($"EmptyPage");

            // Retrieve the needed services.
            _ApplicationstateService = Container.Resolve<IApplicationStateService>();
            // The state must be loaded before Current is read for logging, for the environment and
            // for the login check below.
            _ApplicationstateService.LoadFromDisk();
            _NetworkManager = Container.Resolve<INetworkManager>();
            _NavigationService = Container.Resolve<INavigationService>();

            // When offline, the user goes straight to StartupPage without configuring an
            // environment or validating the login. The leading slash makes the navigation absolute
            // and replaces the page stack.
            if (!_NetworkManager.IsConnected())
            {
                await NavigationService.NavigateAsync($"/{nameof(StartupPage)}");
                return;
            }

            _AppLogger.Debug($"ApplicationState is: {_ApplicationstateService.Current}");

            // Settings for the stored environment are applied before any service that depends on
            // them is initialized.
            ConfigurationManager.SetSettingsFromAppEnvironment(Container.Resolve<IApplicationStateService>().Current.Environment);

            // For example, an environment other than Demo or NotSet with IsLoggedIn false still
            // takes this branch. Only a logged-in user in a real environment reaches the profile
            // check.
            if ((_ApplicationstateService.Current.Environment == ApplicationEnvironment.Demo) ||
                (_ApplicationstateService.Current.Environment == ApplicationEnvironment.NotSet) ||
                !_ApplicationstateService.Current.IsLoggedIn)
            {
                // The local database is emptied before showing StartupPage, so no data from a demo
                // or earlier session remains.
                await Container.Resolve<IDatabaseManager>().ClearDbAsync();
                await NavigationService.NavigateAsync($"/{nameof(StartupPage)}");
            }
            else
            {
                //Authorization ist the email-validation service
                Container.Resolve<IAuthorizationService>().Initialize();

                CancellationTokenSource cts = new CancellationTokenSource();

                // A true result means the stored email address is still accepted, and the user
                // continues to the main page.
                if (await Container.Resolve<IAuthorizationService>().GetUserProfileAsync(_ApplicationstateService.Current.EmailAddress, cts.Token))
                {
                    await SwitchToMainPage();
                }
                else
                {
                    // in case the stored username is no longer valid we have to log off; the
                    // authentication service needs its client for that
                    Container.Resolve<IAuthenticationService>().Initialize();
                    // The order matters: log out with the freshly initialized client, reset the
                    // saved state, clear the data, and only then show StartupPage.
                    await Container.Resolve<IAuthenticationService>().Logout();

                    await Container.Resolve<IApplicationStateService>().Reset();
                    await Container.Resolve<IDatabaseManager>().ClearDbAsync();
                    await NavigationService.NavigateAsync($"/{nameof(StartupPage)}");
                }
            }

            _AppLogger.Debug("OnInitialized End");
        }

        /// <summary>
        /// Loads events through EventDataProvider.Initialize(true). Any exception is rethrown
        /// unchanged to the caller.
        /// </summary>
        private async Task InitializeDataProvidersAsync()
        {
            try
            {
                await Container
                .Resolve<EventDataProvider>()
                .Initialize(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task SwitchToMainPage()
        {
            // Being public, the method applies the configuration and initializes both services
            // itself instead of relying on OnInitialized having done so.
            ConfigurationManager.SetSettingsFromAppEnvironment(Container.Resolve<IApplicationStateService>().Current.Environment);
            Container.Resolve<IAuthenticationService>().Initialize();
            Container.Resolve<IAuthorizationService>().Initialize();

            // The task is not awaited, so navigation to MainPage goes ahead while events are still
            // loading.
            InitializeDataProvidersAsync();

            //currently no notification in demo
            IPushNotificationManager pushNotificationManager = null;
            // In Demo no push manager is resolved or subscribed, and LastNotification keeps
            // whatever value it already had.
            if (Container.Resolve<IApplicationStateService>()?.Current.Environment != ApplicationEnvironment.Demo)
            {
                pushNotificationManager = Container.Resolve<IPushNotificationManager>();
                // The value returned by Initialize is stored as the pending notification; OnResume
                // checks it to open the solutions page.
                StoreNavigationData.LastNotification = pushNotificationManager.Initialize(
                       Container.Resolve<IGenericRestService<Registration>>(),
                       Container.Resolve<ILocalize>(),
                       Container.Resolve<IFileHelper>());
                // From here on, each incoming notification replaces the stored one.
                pushNotificationManager.NotificationReceived += PushNotificationManagerNotificationReceived;
            }

            await NavigationService.NavigateAsync($"/{nameof(MainPage)}");
        }

        private void PushNotificationManagerNotificationReceived(object sender, Contracts.Notification notification)
        {
            // Only the most recent notification is kept, and an earlier unhandled one is
            // overwritten.
            StoreNavigationData.LastNotification = notification;
        }

        protected override async void OnResume()
        {
            base.OnResume();

            try
            {
                // Handle when your app resumes
                if (!_LoginStarted)
                {
                    if (!_ApplicationstateService.Current.IsLoggedIn && _ApplicationstateService.Current.Environment != ApplicationEnvironment.Demo)
                    {
                        await NavigationService.NavigateAsync($"/{nameof(StartupPage)}");
                        return;
                    }

                    if (StoreNavigationData.NavigateToServiceboard)
                    {
                        // The flag is cleared first so that a later resume does not run the
                        // service board handling again.
                        StoreNavigationData.NavigateToServiceboard = false;
                        IOpenServiceBoardApp serviceBoardApp = Container.Resolve<IOpenServiceBoardApp>();
                        serviceBoardApp.ShouldCloseEventAfterServiceBoardAlert();
                        // When the user answers, the stored event is posted as closed, and the
                        // event provider is refreshed afterwards so lists show the new state.
                        serviceBoardApp.UserRespondedToCloseEvent += async (e, i) =>
                        {
                            await Container
                                .Resolve<IFeedbackRestService>()
                                .PostClosedBulkAsync(StoreNavigationData.EventSendToServiceBoard, true);
                            await Container
                                .Resolve<EventDataProvider>()
                                .Refresh();
                        };
                        // Without a leading slash, MainPage is pushed onto the current stack
                        // instead of replacing it.
                        await NavigationService.NavigateAsync($"{nameof(MainPage)}");
                    }

                    // This check runs even after the service board branch, so both can happen in
                    // one resume.
                    if (StoreNavigationData.LastNotification != null)
                    {
                        NavigateToSolutionsPageForEvent();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the resume logic is written to the log as its message only
                // and is not rethrown.
                Container.Resolve<ILogging>().WriteLog(ex.Message);
            }
        }

        public async  void NavigateToSolutionsPageForEvent()
        {
            // The first, absolute step resets the stack to MainPage. The next two push EventsPage
            // and then SolutionsPage, leaving a back stack of Main, Events, Solutions.
            await NavigationService.NavigateAsync($"/{nameof(MainPage)}");
            await NavigationService.NavigateAsync($"{nameof(EventsPage)}");
            await NavigationService.NavigateAsync($"{nameof(SolutionsPage)}");
        }

        protected override void OnSleep()
        {
            // Clearing the stored notification when the app sleeps means a later resume opens the
            // solutions page only if a notification arrives after this point.
            StoreNavigationData.LastNotification = null;
            base.OnSleep();
        }
    }
}
