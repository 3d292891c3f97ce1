using Microsoft.Extensions.Caching.Memory;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Application-wide values kept in the memory cache under a region and a key.
/// </summary>
public class ApplicationStateStore
{
    private readonly IMemoryCache memoryCache;

    public ApplicationStateStore(IMemoryCache memoryCache)
    {
        this.memoryCache = memoryCache;
    }

    public bool TryGetValue<T>(string region, string key, out T value)
    {
        return this.memoryCache.TryGetValue($"{region}:{key}", out value!);
    }

    public void Set<T>(string region, string key, T value)
    {
        this.memoryCache.Set($"{region}:{key}", value);
    }
}
