/*
 * A machine from a subscription's JSON, with a machine number derived from its tmid.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model.TapioResponseModel
{
    public class TapioMachineInfo
    {
        [JsonProperty("tmid")]
        public string TapioMachineId { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        public string MachineNumber => ExtractMachineNumber();

        /// <summary>
        /// Drops the first two characters, so "xy123" gives "123". A null id, or one shorter than
        /// two characters, throws.
        /// </summary>
        public string ExtractMachineNumber()
        {
            return TapioMachineId.Substring( 2 );
        }
    }
}
