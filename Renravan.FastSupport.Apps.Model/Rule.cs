/*
 * A rule as read from JSON, with a machine-name regex, activity flags, a trigger and its
 * solutions. The row stores the inherited Id, DescriptionSerialized and Jsonfied. Every other
 * member is SQLite-ignored.
 */
using System.Collections.Generic;
using Renravan.FastSupport.Apps.Model.Helper;
using Newtonsoft.Json;
using Renravan.FastSupport.Apps.Model.Backend;

namespace Renravan.FastSupport.Apps.Model
{
    public class Rule : ModelBase
    {
        [SQLite.Ignore]
        [JsonProperty("machinenameregex")]
        public string MachineNameRegex { get; set; }

        private string _DescriptionSerialized;
        [JsonProperty("description")]
        [SQLite.Ignore]
        public LocalizedText Description
        {
            // Deserialized on every read, so changes to the returned object are lost unless it is
            // assigned back. Null or empty text gives null.
            get
            {
                return DescriptionSerialized.GetLocalizedText();
            }
            set
            {
                DescriptionSerialized = value.GetStringRepresentation();
            }
        }
        /// <summary>
        /// The stored column behind Description. It holds JSON text or an empty string.
        /// </summary>
        public string DescriptionSerialized
        {
            get { return _DescriptionSerialized; }
            set { _DescriptionSerialized = value; }
        }

        [SQLite.Ignore]
        [JsonProperty("activeapp")]
        public bool ActiveApp { get; set; }

        [SQLite.Ignore]
        [JsonProperty("activeticket")]
        public bool ActiveTicket { get; set; }

        [SQLite.Ignore]
        [JsonProperty("trigger")]
        public Trigger Trigger { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solutions")]
        public List<Solution> Solutions { get; set; }

        /// <summary>
        /// Stored as a column. When a loaded row sets it, a whole Rule is deserialized and its
        /// values are copied here.
        /// </summary>
        [JsonIgnore]
        public string Jsonfied
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject(this); }
            set
            {
                var rule = Newtonsoft.Json.JsonConvert.DeserializeObject<Rule>(value);
                Xciles.PclValueInjecter.StaticValueInjecter.InjectFrom(this, rule);
            }
        }
    }
}
