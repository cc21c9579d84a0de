/*
 * The title of a solution in one language, as a JSON record. It refers back to its solution by
 * SolutionId and by the nested Solution, and every member is SQLite-ignored.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class SolutionTitle
    {
        [SQLite.Ignore]
        [JsonProperty("solutionTitleId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("language")]
        public string Language { get; set; }

        [SQLite.Ignore]
        [JsonProperty("titleText")]
        public string TitleText { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solutionId")]
        public int SolutionId { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solution")]
        public Solution Solution { get; set; }
    }
}
