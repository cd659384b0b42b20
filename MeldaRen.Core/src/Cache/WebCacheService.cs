/*
 * Stores values in the process-wide MemoryCache.Default instance, each with an absolute expiry
 * given in minutes. InitializeCache must run before Add, because it is the only place the cache
 * field is assigned. Calling Add first dereferences a null field and throws a
 * NullReferenceException.
 */
using System;
using System.Runtime.Caching;

namespace MeldaRen.Core.Cache
{
    public class WebCacheService : ICacheService
    {
        private MemoryCache cache;
        //cache will be cleared after 30 minutes by default
        private int commandTimout = 30;
        //cache will allocate 300MB by default
        private long allocatedCapacity = 314572800;
        

        public void InitializeCache(int commandTimeout, long allocatedCapacity)
        {
            //cache config
            cache = MemoryCache.Default;
            commandTimout = commandTimeout;
            this.allocatedCapacity = allocatedCapacity; 
        }

        public bool Add(string key, object value, int expirationTime)
        {

            // Inserts when the key is absent, overwrites when it is present, and skips a null
            // value. Expiry is local now plus expirationTime minutes, so passing 10 makes the
            // entry expire ten minutes after the call.
            if (cache[key] == null && value != null)
                cache.Add(key, value, new CacheItemPolicy { AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(expirationTime)), Priority = CacheItemPriority.Default });
            else if (cache[key] != null && value != null)
                cache.Set(key, value, new CacheItemPolicy { AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(expirationTime)), Priority = CacheItemPriority.Default });

            // Returns true in every case, including when a null value was skipped.
            return true;
        
        }
    }
}
