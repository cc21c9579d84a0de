/*
 * A rule's trigger in JSON: an error regex, a count and a duration.
 */
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    public class Trigger
	{
		[JsonProperty("errorregex")]
		public string ErrorRegex
		{
			get; set;
		}
		[JsonProperty("count")]
		public int Count
		{
			get; set;
		}
		[JsonProperty("duration")]
		public int Duration
		{
			get; set;
		}
	}
}
