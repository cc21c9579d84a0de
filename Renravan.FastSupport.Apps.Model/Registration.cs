/*
 * A device registration holding the token, platform, language, environment and machine ids, sent
 * as JSON through ToJson.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renravan.FastSupport.Apps.Model
{
    public class Registration : ModelBase
    {
        [JsonProperty("devicetoken")]
        public string DeviceToken { get; set; }

        [JsonProperty("platform")]
        public string DevicePlatform { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("environment")]
        public RegistrationEnvironment Environment { get; set; }

        [JsonProperty("mids")]
        public string[] MachineIds { get; set; }

        /// <summary>
        /// The output includes the inherited "id" and writes Environment as the text "Dev" or
        /// "Prod".
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Read back by name as well, so an unknown name fails to deserialize.
        /// </summary>
        public enum RegistrationEnvironment
        {
            Dev,
            Prod
        }
    }
}
