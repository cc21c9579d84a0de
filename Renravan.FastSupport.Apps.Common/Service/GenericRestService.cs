using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Model.Backend;
using Renravan.FastSupport.Apps.Model.Contracts;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class GenericRestService<T> : GenericRestServiceBase<T>, IGenericRestService<T> where T : IIdentifiable, new()
    {
        #region Constructor and Fields

        private readonly string _Language;
        protected readonly IAuthenticationService AuthenticationService;
        protected readonly IApplicationStateService ApplicationStateService;
        private readonly INetworkManager _NetworkManager;

        public GenericRestService(IAuthenticationService authenticationService, ILocalize localize, IApplicationStateService applicationStateService, INetworkManager networkManager)
        {
            AuthenticationService = authenticationService;
            _Language = localize.GetCurrentCultureInfo().TwoLetterISOLanguageName;
            ApplicationStateService = applicationStateService;
            _NetworkManager = networkManager;
        }

        #endregion

        #region Class methods

        public async Task<Response<List<T>>> GetDataAsync(Dictionary<string, string> paremters, bool throwOnError = true)
        {
            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                HttpResponseMessage responseMessage = await httpClient.GetAsync($"{GetParametrizedUrl(paremters)}");
                if (!EnsureSuccessStatusCode(responseMessage, throwOnError))
                    return null;
                var content = await responseMessage.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Response<List<T>>>(content);
            }
        }

        public async Task<Response<T>> GetDataWithIdAsync(string id, bool throwOnError = true)
        {
            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                var response = await httpClient.GetAsync($"{GetParametrizedUrl(SkipEndpointMapping: true, NewEndpoint: $"{EndpointMapping[typeof(T)]}/{id}")}");
                if (!EnsureSuccessStatusCode(response, throwOnError))
                    return null;
                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Response<T>>(content);
            }
        }

        public async Task<bool> PutDataAsync(T item, bool throwOnError = true)
        {
            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                var putRequest = JsonConvert.SerializeObject(item);
                var content = new StringContent(putRequest, Encoding.UTF8, "application/json");
                var response
                    = await httpClient.PutAsync($"{GetParametrizedUrl(null, true, $"{EndpointMapping[typeof(T)]}/{item.Id}")}", content);
                return EnsureSuccessStatusCode(response, throwOnError);
            }
        }

        public async Task PostDataAsync(T item, bool throwOnError = true)
        {
            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                var postRequest = JsonConvert.SerializeObject(item);

                var content = new StringContent(postRequest, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(GetParametrizedUrl(), content);
                EnsureSuccessStatusCode(response, throwOnError);
            }
        }

        public async Task DeleteDataAsync(Dictionary<string, string> paremters, bool throwOnError = true)
        {
            var url = GetParametrizedUrl(paremters);

            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                var response
                    = await httpClient.DeleteAsync(url);
                EnsureSuccessStatusCode(response, throwOnError);
            }
        }

        protected bool EnsureSuccessStatusCode(HttpResponseMessage response, bool throwOnError)
        {
            try
            {
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception)
            {
                if(throwOnError)
                    throw;
            }

            return false;
        }

        #endregion
    }
}
