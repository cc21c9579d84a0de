/*
 * Builds the relative URLs that the REST services send. The entity type selects an endpoint
 * segment, unless the caller supplies a full endpoint. The optional parameters become a query
 * string whose keys and values are appended exactly as given, without encoding.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Model.Contracts;
using Xamarin.Forms.Internals;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public abstract class GenericRestServiceBase<T>
    {
        /// <summary>
        /// A type missing from this table makes GetParametrizedUrl throw KeyNotFoundException,
        /// unless SkipEndpointMapping is set.
        /// </summary>
        protected static readonly Dictionary<Type, string> EndpointMapping = new Dictionary<Type, string>
        {
            {typeof(Event), "events"},
            {typeof(Machine), "machines"},
            {typeof(Registration), "registrations"},
            {typeof(Attachment), "documents"},
            {typeof(EventSolution), "Feedback"},
            {typeof(Subsciptions), "subscriptions"},
        };

        protected string GetParametrizedUrl(Dictionary<string, string> paramters = null, bool SkipEndpointMapping = false, string NewEndpoint = "")
        {
            StringBuilder returnUrl;

            // With SkipEndpointMapping, the caller's NewEndpoint, such as events/42, replaces the
            // mapped segment entirely.
            if (SkipEndpointMapping)
                returnUrl = new StringBuilder(NewEndpoint);
            else
                returnUrl = new StringBuilder(EndpointMapping[typeof(T)]);

            if (paramters != null)
            {
                // An empty dictionary adds no question mark, while a null one skips the query part
                // altogether.
                if (paramters.Any()) returnUrl.Append("?");

                foreach (var param in paramters)
                {
                    returnUrl.Append(param.Key);
                    returnUrl.Append("=");
                    returnUrl.Append(param.Value);

                    // IndexOf, from Xamarin.Forms.Internals, finds the pair's position in
                    // enumeration order, so only the last pair gets no ampersand; for example,
                    // {a=1, b=2} for Event gives events?a=1&b=2.
                    if (paramters.Count != paramters.IndexOf(param) + 1)
                    {
                        returnUrl.Append("&");
                    }
                }
            }

            return returnUrl.ToString();
        }
    }
}
