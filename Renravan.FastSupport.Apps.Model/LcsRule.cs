/*
 * An LCS rule in its JSON shape: the machine names it matches, its detection string and engine,
 * its description, and the solutions and events tied to it. Every member is SQLite-ignored, and
 * Event stores it inside its Jsonfied text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Renravan.FastSupport.Apps.Model.Backend;

namespace Renravan.FastSupport.Apps.Model
{
    public class LcsRule
    {
        [SQLite.Ignore]
        [JsonProperty("lcsRuleId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("machinenameRegex")]
        public string MachinenameRegex { get; set; }

        /// <summary>
        /// Nullable, so a flag absent from the JSON reads as null rather than false, unlike Rule's
        /// plain bool flags.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("activeApp")]
        public bool? ActiveApp { get; set; }

        [SQLite.Ignore]
        [JsonProperty("activeTicket")]
        public bool? ActiveTicket { get; set; }

        [SQLite.Ignore]
        [JsonProperty("detectionString")]
        public string DetectionString { get; set; }

        [SQLite.Ignore]
        [JsonProperty("detectionStringVersion")]
        public int DetectionStringVersion { get; set; }

        [SQLite.Ignore]
        [JsonProperty("detectionEngineId")]
        public int DetectionEngineId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("detectionEngine")]
        public DetectionEngine DetectionEngine { get; set; }

        [SQLite.Ignore]
        [JsonProperty("ruleDescription")]
        public LocalizedText RuleDescription { get; set; }

        /// <summary>
        /// Solutions and Events can point back to this rule through their LcsRule. Serializing such
        /// a graph with default Json.NET settings throws on the loop.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("solutions")]
        public IEnumerable<Solution> Solutions { get; set; }

        [SQLite.Ignore]
        [JsonProperty("events")]
        public IEnumerable<Event> Events { get; set; }
    }
}
