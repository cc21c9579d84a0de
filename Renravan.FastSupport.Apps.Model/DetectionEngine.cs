/*
 * JSON shape of a detection engine with its LCS rules. Its own members are SQLite-ignored, and its
 * int Id hides the inherited string Id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class DetectionEngine : ModelBase
    {
        [SQLite.Ignore]
        [JsonProperty("detectionEngineId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("engineName")]
        public string EngineName { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRules")]
        public IEnumerable<LcsRule> LcsRules { get; set; }
    }
}
