/*
 * Contract for opening the service board app for a machine and service, and for hearing the user's
 * answer about closing the event.
 */
using System;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public interface IOpenServiceBoardApp
    {
        event EventHandler UserRespondedToCloseEvent;
        Task<bool> OpenServiceBoardAppOnDevice(string machine, string service);
        void ShouldCloseEventAfterServiceBoardAlert();
    }
}
