/*
 * Declares the REST calls shared by the typed services: delete and list by a parameter dictionary,
 * get by id, and post and put one item. Lists and single items come back wrapped in Response, and
 * every method takes throwOnError, true by default.
 */
using Renravan.FastSupport.Apps.Model.Backend;
using Renravan.FastSupport.Apps.Model.Contracts;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IGenericRestService<T> where T : IIdentifiable, new()
	{
        Task DeleteDataAsync(Dictionary<string, string> paremters, bool throwOnError = true);
		Task<Response<List<T>>> GetDataAsync(Dictionary<string, string> paremters, bool throwOnError = true);
		Task<Response<T>> GetDataWithIdAsync(string id, bool throwOnError = true);
		Task PostDataAsync(T item, bool throwOnError = true);
		Task<bool> PutDataAsync(T item, bool throwOnError = true);
    }
}
