/*
 * Free text plus a Helpful value, which StringEnumConverter writes and reads as its member name
 * rather than a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renravan.FastSupport.Apps.Model
{
    public class Feedback
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("helpful")]
        public Helpful Helpful { get; set; }
    }
}
