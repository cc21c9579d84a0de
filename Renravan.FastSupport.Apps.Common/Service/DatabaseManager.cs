/*
 * Opens a SQLite database file in the app's local folder and makes sure the event and hash tables
 * exist, so callers can take the connection from GetCurrentDb. InitializeAsync does its work only
 * until it succeeds for an instance. ClearDbAsync calls it first so the tables exist before their
 * rows are deleted.
 */
#region usings
using System;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Model.Backend;
using SQLite;
#endregion

namespace Renravan.FastSupport.Apps.Common.Service
{
	public class DatabaseManager : Renravan.FastSupport.Apps.Common.Contracts.IDatabaseManager
	{
		#region static

		/// <summary>
		/// The connection is static, so every instance hands out the same one, and it is replaced
		/// each time an instance initializes.
		/// </summary>
		private static SQLiteAsyncConnection _Db;
		private static readonly ILogger _Logger =
			LogManager.GetLogger<DatabaseManager>();
		private readonly IFileHelper _FileHelper;


		#endregion

		#region ctor


		public DatabaseManager(IFileHelper fileHelper)
		{
			_FileHelper = fileHelper;
		}


		#endregion

		#region Methods

		public bool IsInitialized { get; private set; }

		public async Task InitializeAsync()
		{
			if (this.IsInitialized)
			{
				return;
			}
			DatabaseManager._Logger.Debug("Starting to initialize database...");

			DatabaseManager._Db = new SQLiteAsyncConnection(GetDbPath(), true);

			try
			{
				// The connection is created outside this try, so a failure there propagates
				// instead of being logged. The tables are those of the app's repositories.
				await DatabaseManager._Db.CreateTablesAsync<Event, Hash>();
				// Set only after the tables are created; after a failure the flag stays false and
				// the next call tries again.
				IsInitialized = true;
				DatabaseManager._Logger.Debug("Database initialized.");
			}
			catch (Exception e)
			{

				DatabaseManager._Logger.Error($"failed to initialize local database: {e}");
			}

		}

		public SQLiteAsyncConnection GetCurrentDb()
		{
			return DatabaseManager._Db;
		}

		public async Task ClearDbAsync()
		{
			try
			{
				await InitializeAsync();
				await DatabaseManager._Db.DeleteAllAsync<Event>();
				await DatabaseManager._Db.DeleteAllAsync<Hash>();
			}
			catch (Exception e)
			{
				DatabaseManager._Logger.Error(e.ToString());
			}

		}

		private string GetDbPath()
		{
			return _FileHelper.GetLocalFilePath("db.db3");
		}
		#endregion

	}
}
