using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Renravan.FastSupport.Apps.Model.Backend
{
    /// <summary>
    /// Wraps a reply so the caller can tell returned content from unchanged content, together with
    /// its hash.
    /// </summary>
    [DataContract]
    public class Response<T>
    {
        /// <summary>
        ///     The content.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public T Content { get; set; }

        /// <summary>
        ///     Indicates if a content is present.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public bool ContentIsPresent { get; set; }

        /// <summary>
        ///     The hash of the content.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string Hash { get; set; }
    }
}
