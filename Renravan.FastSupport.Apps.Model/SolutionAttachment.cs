/*
 * Join record linking one solution to one attachment, by ids and by the nested objects, as read
 * from JSON. Every member is SQLite-ignored.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class SolutionAttachment
    {
        [SQLite.Ignore]
        [JsonProperty("solutionId")]
        public int SolutionId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("attachmentId")]
        public int AttachmentId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solution")]
        public Solution Solution { get; set; }

        [SQLite.Ignore]
        [JsonProperty("attachment")]
        public Attachment Attachment { get; set; }
    }
}
