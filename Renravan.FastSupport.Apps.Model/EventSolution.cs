/*
 * Links an event to a solution and carries feedback and closed flags. Every own member is
 * SQLite-ignored, so a row holds only the inherited Id.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    [DataContract]
    public class EventSolution : ModelBase
    {
        /// <summary>
        /// NullValueHandling.Ignore cannot drop int or bool values, which are never null, so these
        /// are always written. It only omits a null Event or Solution.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("eventId", NullValueHandling = NullValueHandling.Ignore)]
        public int EventId { get; set; }


        [JsonProperty("solutionId", NullValueHandling = NullValueHandling.Ignore)]
        [SQLite.Ignore]
        public int SolutionId { get; set; }

        [JsonProperty("eventSolutionId", NullValueHandling = NullValueHandling.Ignore)]
        [SQLite.Ignore]
        public int EventSolutionId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("feedback", NullValueHandling = NullValueHandling.Ignore)]
        public bool Feedback { get; set; }

        [SQLite.Ignore]
        [JsonProperty("closed", NullValueHandling = NullValueHandling.Ignore)]
        public bool Closed { get; set; }

        [SQLite.Ignore]
        [JsonProperty("event", NullValueHandling = NullValueHandling.Ignore)]
        public Event Event { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solution", NullValueHandling = NullValueHandling.Ignore)]
        public Solution Solution { get; set; }

        /// <summary>
        /// No null handling here, so a missing machine id is written as null.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("machineId")]
        public string MachineId { get; set; }
    }
}
