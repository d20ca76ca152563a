// Stands in for the maker's framework (EVMETOR.Core.Data.Flying): the key-based data context.
using System.Linq;

namespace EVMETOR.Core.Data.Flying
{
    public interface IDbContext
    {
        /// <summary>
        /// The entity of the mapped type T whose (single-column) primary key equals key; null when
        /// there is none. The callers pass false or nothing for the second argument; what it chose
        /// in the maker's framework cannot be told from them, so here it changes nothing.
        /// </summary>
        T QueryByKey<T>(object key, bool option = false);

        /// <summary>Deletes the row of the mapped type T whose primary key equals key.</summary>
        void DeleteByKey<T>(object key);

        /// <summary>The rows of the mapped type T; leading Where filters that compare properties with values run in SQL, the rest in memory.</summary>
        IQueryable<T> Query<T>();
    }
}
