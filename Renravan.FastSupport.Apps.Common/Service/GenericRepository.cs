/*
 * Gives typed access to one database table per T, plus a shared Hash table that holds one string
 * per type. Every method first initializes the database manager if that has not happened yet, then
 * works on the connection from GetCurrentDb. Callers therefore need no separate setup step before
 * the first query.
 */
using System;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Model.Backend;
using Renravan.FastSupport.Apps.Model.Contracts;
using Renravan.FastSupport.Apps.Model.Helper;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class GenericRepository<T> : IGenericRepository<T>, IHashRepository<T> where T : IIdentifiable, new()
    {
        protected readonly IDatabaseManager DatabaseManager;

        public GenericRepository(IDatabaseManager databaseManager) {
			DatabaseManager = databaseManager;
		}


        /// <summary>
        /// Deletes every stored row of T and then inserts the given items, so afterwards the table
        /// holds exactly this list.
        /// </summary>
        public async Task ClearAndSave(List<T> items)
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }
            var connection = DatabaseManager.GetCurrentDb();
            await connection.DeleteAllAsync<T>();
            await connection.InsertAllAsync(items);
        }

        public async Task<T> GetBy(Expression<Func<T, bool>> expression)
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }
            // Returns the first row matching the expression, or default(T) when no row matches.
            return await DatabaseManager.GetCurrentDb().Table<T>().Where(expression).FirstOrDefaultAsync();
        }

        public async Task<T> Get(object id)
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }
            return await DatabaseManager.GetCurrentDb().GetAsync<T>(id);
        }

        public async Task<List<T>> GetAll()
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }
            return await DatabaseManager.GetCurrentDb().Table<T>().ToListAsync();
        }

        public async Task<string> GetHash()
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }
            // Hash rows are keyed by the type's simple name, without its namespace. When no row
            // exists for T, the result is null.
            return (await DatabaseManager.GetCurrentDb().Table<Hash>().Where(x => x.Key == typeof(T).Name).FirstOrDefaultAsync())?.Value;
        }

        public async Task InsertOrUpdateHash(string hash)
        {
            if (!DatabaseManager.IsInitialized)
            {
                await DatabaseManager.InitializeAsync();
            }


            var connection = DatabaseManager.GetCurrentDb();
            // The existing row only decides between insert and update. The update writes a new
            // Hash object with the same key and the new value.
            Hash item = await connection.Table<Hash>().Where(x => x.Key == typeof(T).Name).FirstOrDefaultAsync();
            if (item == null)
            {
                await connection.InsertAsync(new Hash {Key = typeof(T).Name, Value = hash});
            }
            else
            {
                await connection.UpdateAsync(new Hash { Key = typeof(T).Name, Value = hash });
            }
        }
    }
}
