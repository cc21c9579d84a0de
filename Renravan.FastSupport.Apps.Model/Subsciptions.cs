/*
 * A subscription with its name and assigned machines. The lowercase properties match the JSON
 * names and are all SQLite-ignored. The row therefore stores the inherited Id and Jsonfied, which
 * carries the machines nested as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class Subsciptions : ModelBase
    {
        [SQLite.Ignore]
        [JsonProperty("subscriptionId")]
        public string subscriptionId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("name")]
        public string name { get; set; }

        [SQLite.Ignore]
        [JsonProperty("assignedMachines")]
        public IEnumerable<AssignedMachine> assignedMachines { get; set; }

        /// <summary>
        /// Setting it copies the values of a freshly deserialized instance onto this one.
        /// </summary>
        [JsonIgnore]
        public string Jsonfied
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject(this); }
            set
            {
                var subscriptions = Newtonsoft.Json.JsonConvert.DeserializeObject<Subsciptions>(value);
                Xciles.PclValueInjecter.StaticValueInjecter.InjectFrom(this, subscriptions);
            }
        }
    }
}
