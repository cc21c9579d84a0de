/*
 * Flags read from JSON: whether the feature is active and whether tickets are generated.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class FastSupportSettings
    {
        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("generatetickets")]
        public bool GenerateTickets { get; set; }
    }
}
