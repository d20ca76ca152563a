// Stands in for the maker's framework (EVMETOR.Core.Caching): the application cache.
using System;
using System.Runtime.Caching;

namespace EVMETOR.Core.Caching
{
    public interface ICacheManager
    {
        /// <summary>The cached value for key; otherwise acquire() is run, its result cached (when not null) and returned.</summary>
        T TryGet<T>(string key, Func<T> acquire);
        void Remove(string key);
    }

    /// <summary>Keeps the values in process memory (MemoryCache.Default) until they are removed.</summary>
    public class MemoryCacheManager : ICacheManager
    {
        public T TryGet<T>(string key, Func<T> acquire)
        {
            var cached = MemoryCache.Default.Get(key);
            if (cached is T) return (T)cached;

            T value = acquire();
            if (value != null)
                MemoryCache.Default.Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
            return value;
        }

        public void Remove(string key)
        {
            MemoryCache.Default.Remove(key);
        }
    }
}
