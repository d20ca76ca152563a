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

        /// <summary>The rows of the mapped type T, read when Query is called; the query's operators then run on them in memory.</summary>
        IQueryable<T> Query<T>();
    }
}
