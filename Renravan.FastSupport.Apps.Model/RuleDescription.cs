using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    /// <summary>
    /// RuleDescription and LcsRule refer to each other, which can recurse when serialized.
    /// </summary>
    public class RuleDescription
    {
        [SQLite.Ignore]
        [JsonProperty("ruleDescriptionId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("language")]
        public string Language { get; set; }

        [SQLite.Ignore]
        [JsonProperty("descriptionText")]
        public string DescriptionText { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRuleId")]
        public int LcsRuleId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRule")]
        public LcsRule LcsRule { get; set; }
    }
}
