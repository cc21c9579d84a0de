/*
 * Declares loading, saving and resetting of ApplicationState, with StateLoaded raised on load.
 * PersistToDiskAsync takes an optional state that defaults to null.
 */
using System;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IApplicationStateService
    {
        event EventHandler<ApplicationState> StateLoaded;

        ApplicationState Current { get; }

        ApplicationState LoadFromDisk();

        Task<ApplicationState> LoadFromDiskAsync();

        Task PersistToDiskAsync(ApplicationState applicationState = null);

        Task Reset();
    }
}
