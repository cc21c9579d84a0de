/*
 * Describes one machine assigned to a subscription, in its JSON shape. Every data member is
 * SQLite-ignored, so as a table row it keeps only the inherited Id and Jsonfied, which holds the
 * whole object as JSON text.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class AssignedMachine : ModelBase
    {
        [SQLite.Ignore]
        [JsonProperty("tmid")]
        public string tmid { get; set; }

        [SQLite.Ignore]
        [JsonProperty("displayName")]
        public string displayName { get; set; }

        [SQLite.Ignore]
        [JsonProperty("productKey")]
        public string productKey { get; set; }

        [SQLite.Ignore]
        [JsonProperty("receivingData")]
        public bool receivingData { get; set; }

        [SQLite.Ignore]
        [JsonProperty("serviceAssistSupported")]
        public bool serviceAssistSupported { get; set; }

        /// <summary>
        /// JsonIgnore keeps SerializeObject(this) from calling this getter again. Setting the value
        /// builds a new instance from the JSON and copies its properties onto this one.
        /// </summary>
        [JsonIgnore]
        public string Jsonfied
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject(this); }
            set
            {
                var machine = Newtonsoft.Json.JsonConvert.DeserializeObject<AssignedMachine>( value );
                Xciles.PclValueInjecter.StaticValueInjecter.InjectFrom( this, machine );
            }
        }
    }
}
