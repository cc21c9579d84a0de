/*
 * A role key and the machine ids it covers, as JSON.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
	public class Role
	{
		[JsonProperty("mids")]
		public string[] MachineIds
		{
			get; set;
		}
		[JsonProperty("key")]
		public string Key
		{
			get; set;
		}
	}
}
