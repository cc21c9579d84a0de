/*
 * Declares reading and saving the hash string kept by the repository of T.
 */
using Renravan.FastSupport.Apps.Model.Contracts;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IHashRepository<T> where T : IIdentifiable, new()
    {
        Task<string> GetHash();
        Task InsertOrUpdateHash(string hash);
    }
}
