using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model.TapioResponseModel
{
    /// <summary>
    /// A user's email and subscriptions as returned in JSON; same shape as Benutzerklasse.
    /// </summary>
    public class UserProfile
    {
        [JsonProperty("email")]
        public string EMail { get; set; }

        [JsonProperty("subscriptions")]
        public IEnumerable<SubscriptionInfo> Subscriptions { get; set; }
    }
}
