/*
 * Extends the attachment REST service with downloading a document's bytes and reading its MIME
 * type; only the latter takes throwOnError, which defaults to false.
 */
using Renravan.FastSupport.Apps.Model;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IDocumentRestService : IGenericRestService<Attachment>
    {
        Task<byte[]> DownloadDocument(string attachmentId);

        Task<MimeType> GetMimeType(string attachmentId, bool throwOnError = false);
    }
}
