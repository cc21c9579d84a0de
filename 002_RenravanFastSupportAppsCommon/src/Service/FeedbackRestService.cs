#region using
using System;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Service.RestService;
using Renravan.FastSupport.Apps.Model;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renravan.FastSupport.Apps.Common.Extensions;
using ModernHttpClient;
using Renravan.FastSupport.Apps.Common.Helpers;
#endregion
namespace Renravan.FastSupport.Apps.Common.Service
{
	/// <summary>
	/// rest service implementation for event solution data to put feedback
	/// </summary>
	public class FeedbackRestService : GenericRestService<EventSolution>, IFeedbackRestService
	{
		private readonly INetworkManager _NetworkManager;
		private bool _IsBusy;
		public bool IsBusy
		{
			get { return _IsBusy; }
			set
			{
				_IsBusy = value;
				OnIsBusyChanged(value);
			}
		}

		private void OnIsBusyChanged(bool e)
		{
			this.IsBusyChanged?.Invoke(this, e);
		}

		public event EventHandler<bool> IsBusyChanged;

		/// <param name="authenticationService"></param>
		/// <param name="localize"></param>
		/// <param name="applicationStateService"></param>
		/// <param name="networkManager"></param>
		public FeedbackRestService(
			IAuthenticationService authenticationService,
			ILocalize localize,
			IApplicationStateService applicationStateService,
			INetworkManager networkManager)
			: base(authenticationService, localize, applicationStateService, networkManager)
		{
			_NetworkManager = networkManager;
		}

		#region GenericRestService<EventSolution>

		/// <param name="item"></param>
		/// <param name="throwOnError"></param>
		public async Task<bool> PutFeedbackAsync(EventSolution item, bool throwOnError = true)
		{
			if (!await this.IsConnectedOrAuthenticated())
			{
				return false;
			}
			string uri = _ApplicationStateService.GetApplicationEnviromentEndpoint() + Properties.resources.LcsSolutionFeedbackURI + "/" + item.Id;
			using (var client = new HttpClient(_MessageHandler))
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
				// The GET parameters are added as request headers, not query-string values.
				if (HttpGetParameters != null) requestMessage.Headers.Add(HttpGetParameters);
				var content = Json.Configure(item);
				requestMessage.Content = content;
				await this._AuthenticationService.AddAuthenticationHeader(client);
				// With throwOnError false, a failure status is returned as false instead of
				// thrown.
				var response = await client.SendAsyncAndTest(requestMessage, throwOnError);
				return response.IsSuccessStatusCode;
			}
		}

		public async Task<bool> PostClosedAsync(EventSolution item, bool throwOnError = true)
		{
			if (!await this.IsConnectedOrAuthenticated())
			{
				return false;
			}

			// Closes one event: the path is event service, event id, then the closed segment.
			string uri = _ApplicationStateService.GetApplicationEnviromentEndpoint() + Properties.resources.EventServiceURI + "/" + item.EventId + "/" + Properties.resources.EventClosedURI;
			using (var client = new HttpClient(_MessageHandler))
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
				if (HttpGetParameters != null) requestMessage.Headers.Add(HttpGetParameters);
				var content = Json.Configure(item);
				requestMessage.Content = content;
				await this._AuthenticationService.AddAuthenticationHeader(client);
				var response = await client.SendAsyncAndTest(requestMessage, throwOnError);
				return response.IsSuccessStatusCode;
			}
		}

		/// <summary>
		/// Posts the whole list in one request to the closed endpoint without an event id.
		/// </summary>
		public async Task<bool> PostClosedBulkAsync(List<EventSolution> item, bool throwOnError = true)
		{
			if (!await this.IsConnectedOrAuthenticated())
			{
				return false;
			}
			var uri = _ApplicationStateService.GetApplicationEnviromentEndpoint() + Properties.resources.EventServiceURI + "/" + Properties.resources.EventClosedURI;
			using (var client = new HttpClient(_MessageHandler))
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
				if (HttpGetParameters != null) requestMessage.Headers.Add(HttpGetParameters);
				var content = Json.Configure(item);
				requestMessage.Content = content;
				await this._AuthenticationService.AddAuthenticationHeader(client);
				var response = await client.SendAsyncAndTest(requestMessage, throwOnError);
				return response.IsSuccessStatusCode;
			}
		}
		#endregion
	}
}
