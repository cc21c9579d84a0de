using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renravan.FastSupport.Apps.Model
{
    /// <summary>
    /// Unlike most models, these members are not SQLite-ignored, so they are stored as columns.
    /// Settings is an object, so it is SQLite-ignored.
    /// </summary>
    public class Machine : ModelBase
    {
        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [SQLite.Ignore]
        [JsonProperty("fastsupportsettings")]
        public FastSupportSettings Settings { get; set; }

        public override string ToString()
        {
            // For example, number "42" and name "Press" give "42 - Press".
            return $"{Number} - {Name}";
        }
    }
}
