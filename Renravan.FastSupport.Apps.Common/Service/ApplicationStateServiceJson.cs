using System;
using System.Threading;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;


namespace Renravan.FastSupport.Apps.Common.Service
{
    /// <summary>
    /// Stores the Application state as json file
    /// </summary>
    public class ApplicationStateServiceJson : IApplicationStateService
    {
        private readonly IFileSystemService _FileSystemService;
        private const string ApplicationStateFileName = "applicationState.json";
        /// <summary>
        /// Static, so every instance shares one lock and one state; each disk access runs under it.
        /// </summary>
        private static readonly SemaphoreSlim _Semaphore = new SemaphoreSlim(1);
        private static ApplicationState _ApplicationState;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileSystemService"></param>
        public ApplicationStateServiceJson(IFileSystemService fileSystemService)
        {
            _FileSystemService = fileSystemService;
        }

        /// <summary>
        /// Called when the ApplicationState is loaded
        /// </summary>
        public event EventHandler<ApplicationState> StateLoaded;

        /// <summary>
        /// The current ApplicationState
        /// </summary>
        public ApplicationState Current
        {
            get { return _ApplicationState; }
            private set { _ApplicationState = value; }
        }

        /// <summary>
        /// Loads the ApplicationState from disk
        /// </summary>
        public ApplicationState LoadFromDisk()
        {
            try
            {
                // Wait is inside try, so if it throws, the finally still releases a slot that was
                // never taken.
                _Semaphore.Wait();
                var applicationState = _FileSystemService.ReadObjectFromFile<ApplicationState>(ApplicationStateFileName);
                // A missing file yields a new state whose environment comes from the store flag:
                // Production for store builds, Integration otherwise.
                if (applicationState == null)
                {
                    applicationState = new ApplicationState();
                    applicationState.Environment = PossibleApplicationEnvironment();
                }
                Current = applicationState;
                OnStateLoaded(Current);
                return Current;
            }
            finally
            {
                _Semaphore.Release();
            }
        }

        private static ApplicationEnvironment PossibleApplicationEnvironment()
        {
            if (App.IsAppStore ) return ApplicationEnvironment.Production;
            return ApplicationEnvironment.Integration;
        }


        /// <summary>
        /// Asynchronously loads the ApplicationState from disk and sets the property Current
        /// </summary>
        public async Task<ApplicationState> LoadFromDiskAsync()
        {
            try
            {
                await _Semaphore.WaitAsync();
                var applicationState = await _FileSystemService.ReadObjectFromFileAsync<ApplicationState>(ApplicationStateFileName);
                // As in LoadFromDisk, a missing file yields a new state with the build's environment.
                Current = applicationState ?? new ApplicationState { Environment = PossibleApplicationEnvironment() };

                OnStateLoaded(Current);
                return Current;
            }
            finally
            {
                _Semaphore.Release();
            }
        }

        /// <summary>
        /// Persists the given ApplicationState as the current state on disk
        /// </summary>
        /// <param name="applicationState">The ApplicationState to persist to disk</param>
        public async Task PersistToDiskAsync(ApplicationState applicationState = null)
        {
            try
            {
                await _Semaphore.WaitAsync();
                // With no argument the current state is written; with an argument it is written
                // first and becomes Current only after the save succeeds.
                if (applicationState == null)
                {
                    await _FileSystemService.SaveObjectToFileAsync(ApplicationStateFileName, Current);
                    return;
                }
                await _FileSystemService.SaveObjectToFileAsync(ApplicationStateFileName, applicationState);
                Current = applicationState;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _Semaphore.Release();
            }
        }

        /// <summary>
        /// Resets the state
        /// </summary>
        public async Task Reset()
        {
            try
            {
                await _Semaphore.WaitAsync();
                // Current is replaced before the save, so it is reset even if writing fails.
                Current = new ApplicationState();
                await _FileSystemService.SaveObjectToFileAsync(ApplicationStateFileName, Current);
            }
            finally
            {
                _Semaphore.Release();
            }
        }

        /// <summary>
        /// Invokes the StateLoaded event
        /// </summary>
        protected virtual void OnStateLoaded(ApplicationState applicationState)
        {
           StateLoaded?.Invoke(this, applicationState);
        }
    }
}
