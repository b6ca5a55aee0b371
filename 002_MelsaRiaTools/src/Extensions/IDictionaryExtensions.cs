/*
 * Reads a dictionary entry, returning the caller's fallback, or the type's default, when the key
 * is absent.
 */
namespace MelsaRia.Tools.Extensions; 

public static class IDictionaryExtensions
{
    public static TValue GetValue<TKey, TValue>(this IDictionary<TKey,TValue> dictionary, TKey key, TValue fallback = default(TValue)) {
        TValue value;
        return dictionary.TryGetValue(key, out value) ? value : fallback;
    }
}
