/*
 * Describes an attachment in its JSON shape and reduces its free-form MIME string to the MimeType
 * enum. Every JSON member is SQLite-ignored, so of these only the inherited Id can be a column.
 */
using Renravan.FastSupport.Apps.Model.TapioResponseModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Renravan.FastSupport.Apps.Model
{
    [DataContract]
    public class Attachment : ModelBase
    {
        [SQLite.Ignore]
        [JsonProperty("attachmentId")]
        public int Id { get; set; }

        [SQLite.Ignore]
        [JsonProperty("filename")]
        public string Filename { get; set; }

        [SQLite.Ignore]
        [JsonProperty("title")]
        public string Title { get; set; }

        [SQLite.Ignore]
        [JsonProperty("type")]
        public string Type { get; set; }

        [SQLite.Ignore]
        [JsonProperty("container")]
        public string Container { get; set; }

        [SQLite.Ignore]
        [JsonProperty("mimetype")]
        public string MimeType { get; set; }

        [SQLite.Ignore]
        [JsonProperty("language")]
        public string Language { get; set; }

        [SQLite.Ignore]
        [JsonProperty("solutionAttachments")]
        public IEnumerable<SolutionAttachment> SolutionAttachments { get; set; }
        /// <summary>
        /// Recomputed from MimeType on every read, so it always follows the current string.
        /// </summary>
        public MimeType TypeInternal => StringToMimeType();

        /// <summary>
        /// Matching is exact and case-sensitive. "IMAGE/PNG", "image/jpeg" and a null MimeType all
        /// fall to the default and become TEXT. Only the literal "Undefined" yields Undefined.
        /// </summary>
        private MimeType StringToMimeType()
        {
            switch ( MimeType )
            {
                case "image/png":
                    return Model.MimeType.PNG;

                case "plain/text":
                    return Model.MimeType.TEXT;

                case "application/pdf":
                    return Model.MimeType.PDF;

                case "Undefined":
                    return Model.MimeType.Undefined;

                default:
                    return Model.MimeType.TEXT;
            }
        }
    }
}
