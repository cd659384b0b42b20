/*
 * Declares the contract for setting up a cache and storing values that expire.
 */
namespace MeldaRen.Core.Cache
{
    public interface ICacheService
    {
        void InitializeCache(int commandTimeout, long allocatedCapacity);
        bool Add(string key, object value, int expirationTime);
    }
}
