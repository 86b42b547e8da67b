/*
 * Tells whether a key/value pair is the default one, with default key and value, as FirstOrDefault
 * returns on no match.
 */
using System.Collections.Generic;

namespace DorvaDor
{
    public static class KeyValuePairExtensions
    {
        public static bool IsDefault<TKey, TValue>(this KeyValuePair<TKey, TValue> pair)
        {
            return EqualityComparer<KeyValuePair<TKey, TValue>>.Default.Equals(pair, default(KeyValuePair<TKey, TValue>));
        }
    }
}
