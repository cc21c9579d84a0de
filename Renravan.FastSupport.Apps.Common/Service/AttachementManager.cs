/*
 * Keeps downloaded attachments as local files named by attachment id and mime type, and fetches a
 * file from the document service only when it is not already on disk. GetPathOfAttachementId asks
 * the service for the mime type, builds the local path, and downloads and writes the bytes when
 * that path is missing. MoveFileToAttachementDirectoryAndRename puts an existing file under the
 * same naming scheme, and DeleteAllLocalAttachments empties the directory. Every path is the
 * helper's local base directory plus the configured attachment directory name.
 */
#region using
using System.IO;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Model = Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Model;
using ImTools;
using System.Threading.Tasks;
#endregion

namespace Renravan.FastSupport.Apps.Common.Service
{
	public class AttachementManager : IAttachementManager
	{
		#region Fields

		private readonly ILogging _Logger;
		private readonly IDocumentRestService _RestService;
		private static readonly IConfigurationSettings _Settings = ConfigurationManager.GetConfigurationSettings();
		private readonly IFileHelper _FileHelper;

		#endregion

		#region ctor

		public AttachementManager(
			IDocumentRestService restService,
			IFileHelper fileHelper,
			ILogging logging)
		{
			this._RestService = restService;
			this._FileHelper = fileHelper;
			this._Logger = logging;
		}

		#endregion

		#region Methods



		public void MoveFileToAttachementDirectoryAndRename(string currentPathAndFilename, string attachmentId, MimeType mimeType)
		{
			_FileHelper.MoveFile(currentPathAndFilename, GetFullAttachmentFilename(attachmentId, mimeType));
		}

		/// <summary>
		/// Returns the local path, or an empty string when the service reports no mime type or the
		/// download gives no bytes. A file already present is reused without a download, but the
		/// mime type is requested on every call because it decides the file name.
		/// </summary>
		public async Task<string> GetPathOfAttachementId(int _attachmentId)
		{
			var attachmentId = _attachmentId.ToString();
			var mimeType = await this._RestService.GetMimeType(attachmentId, false);
			if (mimeType == MimeType.NONE)
			{
				return string.Empty;
			}
			var filename = GetFullAttachmentFilename(attachmentId, mimeType);
			if (this._FileHelper.Exists(filename))
			{
				this._Logger.WriteLog("File already exist");
				return filename;
			}
			this._Logger.WriteLog("File doesnt exist");
			this._Logger.WriteLog($"Starting Download of file ID:{attachmentId} Mime:{mimeType}");
			var fileBytes = await this._RestService.DownloadDocument(attachmentId);
			// An empty download writes nothing, so no zero-length file is left for the exists
			// check to return on a later call.
			if (!fileBytes.IsNullOrEmpty())
			{
				this._Logger.WriteLog($"File exists {filename} size:{fileBytes.Length}");
				this._FileHelper.WriteAllBytes(filename, fileBytes);
				return filename;
			}
			this._Logger.WriteLog("No File after Download");
			return string.Empty;
		}

		public void DeleteAllLocalAttachments()
		{
			var files = this._FileHelper.GetFiles(GetAttachmentDirectory());
			foreach (var file in files)
			{
				this._FileHelper.DeleteFile(file);
			}
		}

		/// <summary>
		/// The enum name, lowercased, is the extension: with a member named PDF, id "42" becomes
		/// "42.pdf".
		/// </summary>
		private string AddExtension(string attachmentId, MimeType mimeType)
		{
			return attachmentId + "." + mimeType.ToString().ToLower();
		}

		private string GetFullAttachmentFilename(string attachmentId, MimeType mimeType)
		{
			var attachmentName = AddExtension(attachmentId, mimeType);
			return Path.Combine(GetAttachmentDirectory(), attachmentName);
		}

		private string GetAttachmentDirectory()
		{
			return Path.Combine(this._FileHelper.GetLocalBaseDirectory(), _Settings.AttachmentDirectoryName);
		}

		#endregion

	}
}
