/*
 * Reports the health of data access, blob storage and messaging, each with a status and an error
 * message, and counts the whole as ok unless some part is faulty.
 */
using System.Linq;

namespace Renravan.FastSupport.Apps.Model.Backend
{
    public class StatusResponse
    {
        public enum Status
        {
            Good,
            Faulty,
            Unknown,
        }

        /// <summary>
        /// Unknown counts as ok here, so a fresh instance passes.
        /// </summary>
        public bool IsOk()
        {
            return new[] { DataAccessStatus, BlobStorageStatus, MessagingStatus }.All(x => x != Status.Faulty);
        }
        public Status DataAccessStatus { get; set;} = Status.Unknown;
        public string DataAccessErrorMessage { get; set; } = string.Empty;
        public Status BlobStorageStatus { get; set; } = Status.Unknown;
        public string BlobStorageErrorMessage { get; set; } = string.Empty;
        public Status MessagingStatus { get; set; } = Status.Unknown;
        public string MessagingStatusErrorMessage { get; set; } = string.Empty;
    }
}
