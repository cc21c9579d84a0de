/*
 * Keeps an in-memory list of T in step with a local repository and a REST service. Initialize
 * fills Data from the local store and can fall back to the server. Refresh replaces Data with
 * server content when the network is up. Both run their work on the thread pool and take turns
 * through one semaphore. Each assignment to Data raises DataChanged and each IsBusy change raises
 * IsBusyChanged, so subscribers receive those events on the thread doing the work. Subclasses
 * shape requests and results through HttpGetParameters and Include.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model.Backend;
using Renravan.FastSupport.Apps.Model.Contracts;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class GenericDataProvider<T> : IGenericDataProvider<T> where T : IIdentifiable, new()
    {
        #region Protected Fields

        protected readonly IGenericRepository<T> Repository;
        protected readonly IGenericRestService<T> RestService;
        protected readonly INetworkManager NetworkManager;

        protected readonly IApplicationStateService ApplicationStateService;

        /// <summary>
        /// Query values sent by GetDataFromServer; the "hash" key in this dictionary is overwritten
        /// on every server call.
        /// </summary>
        protected virtual Dictionary<string, string> HttpGetParameters { get; }
        protected virtual Dictionary<string, string> HttpSetParameters { get; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Static fields of a generic class exist once per closed type. Every
        /// GenericDataProvider&lt;T&gt; with the same T therefore shares this one-slot semaphore
        /// and logger, so the locked parts of Refresh and Initialize for that T run one at a time.
        /// </summary>
        private static readonly SemaphoreSlim _Semaphore = new SemaphoreSlim(1);
        private static readonly ILogger _Logger = LogManager.GetLogger<GenericDataProvider<T>>();


        /// <summary>
        /// Per-instance flags that make an overlapping Refresh or Initialize call return at once
        /// instead of queuing on the semaphore.
        /// </summary>
        private bool _IsRefreshing;
        private bool _IsInitializing;

        #endregion

        #region Constructor

        public GenericDataProvider(IGenericRepository<T> repository,
            IGenericRestService<T> restService, INetworkManager networkManager, 
			IApplicationStateService applicationStateService)
        {
            ApplicationStateService = applicationStateService;
            Repository = repository;
            RestService = restService;
            NetworkManager = networkManager;
			HttpGetParameters = new Dictionary<string, string>();
            HttpSetParameters = new Dictionary<string, string>();
        }

        #endregion

        #region Events

        public event EventHandler<DataChangedEventArgs<T>> DataChanged;
        public event EventHandler<bool> IsBusyChanged;

        #endregion

        #region IGenericDataProvider implementation

        private List<T> _Data = new List<T>();
        public List<T> Data
        {
            get { return Include(_Data); }
            set
            {
                // A null assignment is stored as an empty list, but the event still carries the
                // value that was assigned, which is null in that case.
                _Data = value ?? new List<T>();
                OnDataChanged(new DataChangedEventArgs<T>(value));
            }
        }

        private bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            private set
            {
                _IsBusy = value;
                OnIsBusyChanged(value);
            }
        }

        public Task Refresh()
        {
            // With no connection the call completes at once, leaves Data as it is, and resets
            // IsBusy to false.
            if (!NetworkManager.IsConnected())
            {
                IsBusy = false;
                return Task.FromResult(0);
            }

            return Task.Run(async () =>
                 {
                     if (_IsRefreshing)
                     {
                         return;
                     }
                     try
                     {
                         await _Semaphore.WaitAsync();

                         _IsRefreshing = true;
                         IsBusy = true;

                         List<T> list = await GetDataAsync();

                         // A failed or empty server response leaves the current Data in place; the
                         // finally block still clears the flags and releases the semaphore.
                         if (list == null)
                             return;

                         Data = list;
                     }
                     catch (Exception e)
                     {
                         // Errors are logged and swallowed here, so the returned task completes
                         // normally even when the refresh failed.
                         _Logger.Error(e.ToString());
                     }
                     finally
                     {
                         _IsRefreshing = false;
                         IsBusy = false;
                         _Semaphore.Release();
                     }
                 });
        }

        public virtual Task Initialize(bool loadFromServerIfEmpty = false)
        {
            try
            {
                return Task.Run(async () =>
                     {
                         if (_IsInitializing)
                         {
                             return;
                         }
                         try
                         {
                             await _Semaphore.WaitAsync();

                             if (_IsInitializing)
                             {
                                 return;
                             }

                             _IsInitializing = true;
                             IsBusy = true;

                             // Clearing first raises DataChanged with an empty list before any
                             // stored rows are read.
                             Data = new List<T>();
                             List<T> list = await GetDataFromLocalDb();
                             
                             // With no stored rows and without loadFromServerIfEmpty the method
                             // returns and Data stays empty.
                             if (list == null || list.Count == 0)
                             {
                                 if (loadFromServerIfEmpty)
                                 {
                                     // Hack for empty data in case of demo
                                     if (ApplicationStateService.Current.Environment != ApplicationEnvironment.Demo)
                                         list = await GetDataAsync();
                                 }
                                 else
                                 {
                                     return;
                                 }
                             }
                             // In the demo environment list still holds no rows at this point,
                             // which leaves Data as an empty list.
                             Data = list;
                         }
                         catch (Exception e)
                         {
                             _Logger.Error(e.ToString());
                         }
                         finally
                         {
                             _IsInitializing = false;
                             IsBusy = false;
                             _Semaphore.Release();
                         }
                     });
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Create(T item)
        {
            _Logger.Debug($"create (type:{typeof(T).Name}); value is: {JsonConvert.SerializeObject(item)}");
            // The item goes only to the REST service; neither the local repository nor Data is
            // updated by this call.
            await RestService.PutDataAsync(item, true);
        }

        protected virtual Task<List<T>> GetDemoDataAsync() => null;

        protected virtual async Task<List<T>> GetDataAsync()
        {
            try
            {
                // A null response from GetDataFromServer becomes a null list, which Refresh treats
                // as nothing to apply.
                return (await GetDataFromServer())?.Content;
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return null;
            }
        }

        public List<T> LoadDemoData()
        {
            // The resource is looked up in the assembly that defines EventDataProvider, under the
            // name "<assembly name>.Helpers.DemoContentServiceAssist.json". A missing resource
            // gives null, and IsBusy is set to false on both paths.
            var assembly = typeof(EventDataProvider).GetTypeInfo().Assembly;
            var resourceName = $"{assembly.GetName().Name}.Helpers.DemoContentServiceAssist.json";
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                IsBusy = false;
                return null;
            }
            using (var reader = new System.IO.StreamReader(stream))
            {
                var result = JsonConvert.DeserializeObject<List<T>>(reader.ReadToEnd());
                IsBusy = false;
                return result;
            }
        }

        #endregion

        #region Protected and Private Methods

        private async Task<List<T>> GetDataFromLocalDb()
        {
            try
            {
                // Repository failures are logged and mapped to null, which Initialize treats the
                // same as an empty store.
                return await Repository.GetAll();
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return null;
            }
        }

        private async Task<Response<List<T>>> GetDataFromServer(string hash = null)
        {
            try
            {
                // Parameters are the provider's own HttpGetParameters instance, so the "hash"
                // entry stays on it between calls. GetDataAsync passes no hash, which sets that
                // entry to null.
                var parameters = HttpGetParameters ?? new Dictionary<string, string>();
                parameters["hash"] = hash;
                var response = await RestService.GetDataAsync(parameters, true);

                _Logger.Debug($"successfully got data from server (type:{typeof(T).Name}).\n" +
                              $"Hash is: {response.Hash}\n" +
                              $"ContentIsPresent: {response.ContentIsPresent}\n" +
                              $"Number of items: {response?.Content?.Count}");
                return response;
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return null;
            }
        }

        private async Task<string> GetHash()
        {
            try
            {
                return await Repository.GetHash();
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Hook applied by the Data getter on every read; the base version returns the stored list
        /// unchanged.
        /// </summary>
        protected virtual List<T> Include(List<T> data) => data;

        private void OnDataChanged(DataChangedEventArgs<T> e)
        {
            // Copying the delegate to a local keeps a handler removed on another thread from
            // causing a null reference between the check and the call.
            System.EventHandler<DataChangedEventArgs<T>> handler = DataChanged;
            handler?.Invoke(this, e);
        }

        private void OnIsBusyChanged(bool e)
        {
            System.EventHandler<bool> handler = IsBusyChanged;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Repository errors are logged and turned into default(T), which is null for reference
        /// types.
        /// </summary>
        private async Task<T> GetById(object id)
        {
            try
            {
                return await Repository.Get(id);
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return default(T);
            }
        }

        private async Task<T> GetBy(Expression<Func<T, bool>> predicate)
        {
            try
            {
                return await Repository.GetBy(predicate);
            }
            catch (Exception e)
            {
                _Logger.Error(e.ToString());
                return default(T);
            }
        }

        #endregion
    }
}
