/*
 * Fetches attachment bytes and MIME types from the REST backend under Attachments/{id}, using the
 * tokenized HttpClient that the authentication service supplies. DownloadDocument checks
 * connectivity first and logs each step. It turns both the offline case and any request or status
 * failure into an empty byte array. GetMimeType makes no connectivity check and has no catch
 * around the request. It converts the returned text into a MimeType by way of a temporary
 * Attachment.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Model;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class DocumentRestService : GenericRestService<Attachment>, IDocumentRestService
    {
        /// <summary>
        /// Stored here as well as passed to the base class, because the base class keeps its copy
        /// in a private field.
        /// </summary>
        private readonly INetworkManager _NetworkManager;
        private readonly ILogging _Logger;

        public DocumentRestService(IAuthenticationService authentication, ILocalize localize,
            IApplicationStateService applicationStateService, INetworkManager networkManager, ILogging logging) : base(authentication, localize, applicationStateService, networkManager)
        {
            _Logger = logging;
            _NetworkManager = networkManager;
        }

        public async Task<byte[]> DownloadDocument(string attachmentId)
        {
            // Offline yields an empty array rather than an exception, so a zero-length result
            // covers both offline and failed downloads.
            if (!_NetworkManager.IsConnected())
            {
                _Logger.WriteLog("No Network");
                return new byte[0];
            }

            _Logger.WriteLog("Network Available");

            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                try
                {
                    string url = $"Attachments/{attachmentId}/data";

                    var request = new HttpRequestMessage(HttpMethod.Get, url);

                    var response = await httpClient.SendAsync(request);

                    // The status is logged before the success check, so failing codes still appear
                    // in the log.
                    _Logger.WriteLog($"{response.StatusCode}");

                    // A non-success code throws here and lands in the catch below, which logs the
                    // exception and returns an empty array.
                    response.EnsureSuccessStatusCode();

                    return await response.Content.ReadAsByteArrayAsync();
                }
                catch (Exception e)
                {
                    _Logger.WriteLog($"{e}");

                    return new byte[0];
                }

            }
        }

        /// <summary>
        /// An error status gives MimeType.NONE, or throws when throwOnError is set.
        /// </summary>
        public async Task<MimeType> GetMimeType(string attachmentId, bool throwOnError = false)
        {
            // No try/catch wraps the send, so a network error propagates to the caller even when
            // throwOnError is false.
            using (var httpClient = await AuthenticationService.GetTokenizedHttpClient())
            {
                string url = $"Attachments/{attachmentId}/MimeType";
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                var response = await httpClient.SendAsync(request);
                if (!EnsureSuccessStatusCode(response, throwOnError))
                    return MimeType.NONE;

                var mimeType = await response.Content.ReadAsStringAsync();

                // An empty body gives NONE; otherwise a throwaway Attachment maps the string
                // through its TypeInternal property.
                return string.IsNullOrEmpty(mimeType) ? MimeType.NONE : new Attachment { MimeType = mimeType }.TypeInternal;
            }
        }

        /// <summary>
        /// Returns true for a success code; otherwise it rethrows the HttpRequestException when
        /// throwOnError is set, or returns false.
        /// </summary>
        private bool EnsureSuccessStatusCode(HttpResponseMessage response, bool throwOnError)
        {
            try
            {
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
            }

            return false;
        }
    }
}
