/*
 * Keeps key-value pairs as two parallel lists that Unity can serialize, pairing each key with the
 * value at the same index.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public void Add(TKey key, TValue value)
        {
            // Duplicate keys are not rejected; TryGetValue only ever finds the first one.
            keys.Add(key);
            values.Add(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            // IndexOf scans the keys in order with the key type's default equality, so lookups
            // cost time in proportion to the number of pairs.
            int index = keys.IndexOf(key);
            if (index >= 0)
            {
                value = values[index];
                return true;
            }
            value = default;
            return false;
        }
    }
}
