/*
 * Declares setup, access and clearing of the shared SQLite async connection, alongside an
 * initialized flag.
 */
using SQLite;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
	public interface IDatabaseManager
    {
        bool IsInitialized { get; }

        Task InitializeAsync();
        SQLiteAsyncConnection GetCurrentDb();
        Task ClearDbAsync();
	}
}
