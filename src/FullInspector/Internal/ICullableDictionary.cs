/*
 * Keyed store interface with an indexer, TryGetValue, item enumeration, an emptiness check and
 * paired BeginCullZone/EndCullZone calls.
 */
using System.Collections.Generic;

namespace FullInspector.Internal
{
    public interface ICullableDictionary<TKey, TValue>
    {
        TValue this[TKey key] { get; set; }

        bool TryGetValue(TKey key, out TValue value);

        void BeginCullZone();

        void EndCullZone();

        IEnumerable<KeyValuePair<TKey, TValue>> Items { get; }

        bool IsEmpty { get; }
    }
}
