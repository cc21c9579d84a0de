/*
 * One error reported under an event, as received in JSON. It is tied to its Event both by EventId
 * and by the nested object, and its description is a single LocalizedText.
 */
using System;
using Renravan.FastSupport.Apps.Model.Backend;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class Error
    {
        [SQLite.Ignore]
        [JsonProperty("errorId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [SQLite.Ignore]
        [JsonProperty("eventId")]
        public int EventId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("event")]
        public Event Event { get; set; }

        [JsonProperty("errorDescription")]
        public LocalizedText ErrorDescription { get; set; }
    }
}
