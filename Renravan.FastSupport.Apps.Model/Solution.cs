/*
 * A solution to an LCS rule, with its title, duration, success rate, attachments and event links.
 * The int Id mapped to "solutionId" is the SQLite primary key and TitleSerialized is a stored text
 * column. Everything else is SQLite-ignored, Jsonfied included.
 */
using System.Collections.Generic;
using Renravan.FastSupport.Apps.Model.Backend;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class Solution : ModelBase
    {
        private string _TitleSerialized;

        private string _DescriptionSerialized;

        /// <summary>
        /// Independent of SolutionTitle: nothing here converts between the two.
        /// </summary>
        public string TitleSerialized
        {
            get { return _TitleSerialized; }
            set { _TitleSerialized = value; }
        }

        /// <summary>
        /// Kept only in memory, neither serialized nor stored.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public Feedback Feedback { get; set; }

        [SQLite.PrimaryKey]
        [JsonProperty("solutionId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("duration")]
        public int Duration { get; set; }

        [SQLite.Ignore]
        [JsonProperty("successrate")]
        public double SuccessRate { get; set; }

        /// <summary>
        /// Set in memory only. JSON carries SuccessRate but never this value.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public double RelativeSuccessRate { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRuleId")]
        public int LcsRuleId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solutionTitle")]
        public LocalizedText SolutionTitle { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solutionAttachments")]
        public IEnumerable<SolutionAttachment> SolutionAttachments { get; set; }

        /// <summary>
        /// Bound to the JSON name "Feedback". The Feedback property is JsonIgnored, so the two
        /// names do not clash.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("Feedback")]
        public IEnumerable<EventSolution> EventSolutions { get; set; }

        [SQLite.Ignore]
        [JsonProperty("attachments")]
        public IEnumerable<Attachment> Attachments { get; set; }

        [SQLite.Ignore]
        [JsonProperty("lcsRule")]
        public LcsRule LcsRule { get; set; }

        /// <summary>
        /// Being SQLite-ignored, it is a conversion helper rather than a column. Feedback and
        /// RelativeSuccessRate are absent from its JSON, so they are not restored from it.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public string Jsonfied
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject( this ); }
            set
            {
                var solution = Newtonsoft.Json.JsonConvert.DeserializeObject<Solution>( value );
                
                Xciles.PclValueInjecter.StaticValueInjecter.InjectFrom( this, solution );
            }
        }
    }
}
