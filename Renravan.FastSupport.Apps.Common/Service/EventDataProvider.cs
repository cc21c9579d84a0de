/*
 * Supplies events through the generic data provider, with two changes that depend on the
 * application state. In the demo environment it fills its data from demo data instead of the base
 * loading path. The GET parameters of each request depend on whether closed events should be
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Model;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class EventDataProvider : GenericDataProvider<Event>
    {
		private readonly Dictionary<string, string> _HttpGetParameters = new Dictionary<string, string>();
		private readonly IApplicationStateService _ApplicationStateService;

		/// <param name="repository"></param>
		/// <param name="restService"></param>
		/// <param name="applicationStateService"></param>
		/// <param name="networkManager"></param>
		public EventDataProvider(IGenericRepository<Event> repository, IGenericRestService<Event> restService, IApplicationStateService applicationStateService, INetworkManager networkManager) 
			: base(repository, restService, networkManager, applicationStateService)
		{
			_ApplicationStateService = applicationStateService;
        }

		/// <param name="loadFromServerIfEmpty"></param>
		public override Task Initialize(bool loadFromServerIfEmpty = false)
		{
			// Demo events get timestamps 0 to 99 minutes before now, because Random.Next(100)
			// returns 0 to 99, so they look recent after each start.
			if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
			{
				return Task.Run(() =>
				{
					var eventData = this.LoadDemoData();
					var random = new Random();
					foreach (var eventItem in eventData)
					{
						eventItem.Timestamp = new DateTimeOffset(DateTime.Now.AddMinutes(-random.Next(100)));
					}
					this.Data = eventData;
				});
			}
			return base.Initialize(loadFromServerIfEmpty);
		}

		/// <summary>
		/// GET parameters for http requests with the closed parameter set to false for default loading of events
		/// </summary>
		protected override Dictionary<string, string> HttpGetParameters
		{
			get
			{
				// With ShowClosedEvents false the request carries closed=false, since "False" is
				// lowercased. The dictionary is reused across reads, so the key must be removed
				// when closed events are shown, or an earlier false would remain.
				if (_ApplicationStateService.Current.ShowClosedEvents == false)
				{
					_HttpGetParameters["closed"] = _ApplicationStateService.Current.ShowClosedEvents.ToString().ToLowerInvariant();
				}
				else
				{
					_HttpGetParameters.Remove("closed");
				}
				return _HttpGetParameters;
			}
		}
    }
}
