/*
 * One subscription of a user, with its id, name, tapio id, role as plain text and assigned
 * machines. SubscriptionId is a Guid, so a non-GUID string fails deserialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model.TapioResponseModel
{
    public class SubscriptionInfo
    {
        [JsonProperty("subscriptionId")]
        public Guid SubscriptionId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("tapioId")]
        public string TapioId { get; set; }

        [JsonProperty("assignedMachines")]
        public IEnumerable<TapioMachineInfo> AssignedMachines { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }
    }
}
