/*
 * The text of an error in one language, as a JSON record. It refers back to its Error by ErrorId
 * and by the nested Error object, and every member is SQLite-ignored.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class ErrorDescription
    {
        [SQLite.Ignore]
        [JsonProperty("errorDescriptionId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("language")]
        public string Language { get; set; }

        [SQLite.Ignore]
        [JsonProperty("descriptionText")]
        public string DescriptionText { get; set; }

        [SQLite.Ignore]
        [JsonProperty("errorId")]
        public int ErrorId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("error")]
        public Error Error { get; set; }
    }
}
