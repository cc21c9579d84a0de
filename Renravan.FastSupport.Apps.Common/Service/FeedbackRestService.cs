/*
 * Sends solution feedback and closed states for events to the backend. Each of the three methods
 * returns false without sending when the device is offline. Otherwise it builds a URI from
 * resource strings, sends the item as UTF-8 JSON through a token-bearing client that is disposed
 * after the call, and returns whether the status code was a success.
 */
#region using
using System;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Model;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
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
		/// <summary>
		/// Kept here as well as being passed to the base, so each call can check connectivity
		/// before asking for a token.
		/// </summary>
		private readonly INetworkManager _NetworkManager;
		private bool _IsBusy;
		public bool IsBusy
		{
			get { return _IsBusy; }
			set
			{
				// Every assignment raises IsBusyChanged, even when the value does not change.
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
			// When offline, the method returns false instead of throwing, whatever throwOnError
			// is.
			if (!_NetworkManager.IsConnected())
			{
				return false;
			}
			// Example: an item with Id 7 is put to the feedback URI followed by "/7".
			string uri = Properties.resources.LcsSolutionFeedbackURI + "/" + item.Id;
			// A new tokenized client is awaited for each call and disposed when the response has
			// been handled.
			using (var client = await AuthenticationService.GetTokenizedHttpClient())
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
				// The whole EventSolution is serialized with Json.NET and labelled
				// application/json.
				var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
				requestMessage.Content = content;
				var response = await client.SendAsync(requestMessage);
				// With throwOnError false, a failure status is returned as false instead of
				// thrown.
				EnsureSuccessStatusCode(response, throwOnError);
				// This line is reached on a failure status only when EnsureSuccessStatusCode does
				// not throw, so false here means the server rejected the request.
				return response.IsSuccessStatusCode;
			}
		}

		public async Task<bool> PostClosedAsync(EventSolution item, bool throwOnError = true)
		{
			if (!_NetworkManager.IsConnected())
			{
				return false;
			}

			// Closes one event: the path is event service, event id, then the closed segment.
			string uri = Properties.resources.EventServiceURI + "/" + item.EventId + "/" + Properties.resources.EventClosedURI;
			using (var client = await AuthenticationService.GetTokenizedHttpClient())
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
				var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
				requestMessage.Content = content;
				var response = await client.SendAsync(requestMessage);
				EnsureSuccessStatusCode(response, throwOnError);
				return response.IsSuccessStatusCode;
			}
		}

		/// <summary>
		/// Posts the whole list in one request to the closed endpoint without an event id.
		/// </summary>
		public async Task<bool> PostClosedBulkAsync(List<EventSolution> item, bool throwOnError = true)
		{
			if (!_NetworkManager.IsConnected())
			{
				return false;
			}
			// With no event id in the path, the URI is the event service URI, "/", and then the
			// closed segment.
			var uri = Properties.resources.EventServiceURI + "/" + Properties.resources.EventClosedURI;
			using (var client = await AuthenticationService.GetTokenizedHttpClient())
			{
				var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
				var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
				requestMessage.Content = content;
				var response = await client.SendAsync(requestMessage);
				EnsureSuccessStatusCode(response, throwOnError);
				return response.IsSuccessStatusCode;
			}
		}
		#endregion
	}
}
