/*
 * Extends the event solution REST service with feedback and closing calls, single and bulk, each
 * returning success and throwing on error by default. IsBusy has a setter and a matching
 * IsBusyChanged event.
 */
using Renravan.FastSupport.Apps.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IFeedbackRestService : IGenericRestService<EventSolution>
    {
        Task<bool> PutFeedbackAsync(EventSolution item, bool throwOnError = true);
        Task<bool> PostClosedAsync(EventSolution item, bool throwOnError = true);
        Task<bool> PostClosedBulkAsync(List<EventSolution> item, bool throwOnError = true);

        bool IsBusy { get; set; }
        event EventHandler<bool> IsBusyChanged;
    }
}
