/*
 * An event raised for a machine under an LCS rule, with its errors and event solutions. Only the
 * int Id and Jsonfied are stored. The nested rule, errors and solutions live inside the Jsonfied
 * text and come back when a loaded row sets it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class Event : ModelBase
    {
        [SQLite.PrimaryKey]
        [JsonProperty("eventId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [SQLite.Ignore]
        [JsonProperty("closed")]
        public bool Closed { get; set; }

        [SQLite.Ignore]
        [JsonProperty("machineId")]
        public string MachineId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRuleId")]
        public int LcsRuleId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRule")]
        public LcsRule LcsRule { get; set; }

        [SQLite.Ignore]
        [JsonProperty("errors")]
        public IEnumerable<Error> Errors { get; set; }

        [SQLite.Ignore]
        [JsonProperty("eventSolutions")]
        public IEnumerable<EventSolution> EventSolutions { get; set; }

        /// <summary>
        /// Json.NET throws on a reference loop by default, so the graph must not point back here.
        /// An Error or EventSolution whose Event is this instance would do so.
        /// </summary>
        [JsonIgnore]
        public string Jsonfied
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject(this); }
            set
            {
                var evt = Newtonsoft.Json.JsonConvert.DeserializeObject<Event>(value);
                Xciles.PclValueInjecter.StaticValueInjecter.InjectFrom( this, evt );
            }
        }
    }
}
