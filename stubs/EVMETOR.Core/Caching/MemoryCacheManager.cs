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
        private static ObjectCache Cache
        {
            get { return MemoryCache.Default; }
        }

        public T TryGet<T>(string key, Func<T> acquire)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            var cached = Cache.Get(key);
            if (cached is T) return (T)cached;
            if (acquire == null) return default(T);

            T value = acquire();
            if (value != null)
                Cache.Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
            return value;
        }

        public void Remove(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Cache.Remove(key);
        }
    }
}
