/*
 * Declares local storage for identifiable items: lookup by id or by a predicate expression,
 * reading all, and replacing all with ClearAndSave, plus the hash members of IHashRepository.
 */
using Renravan.FastSupport.Apps.Model.Contracts;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IGenericRepository<T> : IHashRepository<T> where T : IIdentifiable, new()
    {
        Task<T> Get(object id);
        Task<T> GetBy(Expression<System.Func<T, bool>> expression);
        Task<List<T>> GetAll();
        Task ClearAndSave(List<T> items);
    }
}
