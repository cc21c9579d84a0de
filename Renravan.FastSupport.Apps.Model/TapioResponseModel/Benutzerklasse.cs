/*
 * A user's email and subscriptions as returned in JSON; same shape as UserProfile.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model.TapioResponseModel
{
    public class Benutzerklasse
    {
        [JsonProperty("email")]
        public string EMail { get; set; }

        [JsonProperty("subscriptions")]
        public IEnumerable<SubscriptionInfo> Subscriptions { get; set; }
    }
}
