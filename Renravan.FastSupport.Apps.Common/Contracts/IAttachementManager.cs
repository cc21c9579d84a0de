/*
 * Declares local attachment file handling; the id is a string when moving a file in but an int
 * when looking up its path.
 */
using Renravan.FastSupport.Apps.Model;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IAttachementManager
    {
        void MoveFileToAttachementDirectoryAndRename(string currentPathAndFilename, string attachmentId, MimeType mimeType);
        Task<string> GetPathOfAttachementId(int attachmentId);
        void DeleteAllLocalAttachments();
    }
}
