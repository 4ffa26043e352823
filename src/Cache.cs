/*
 * Stamps each value with the UTC time it was added and treats it as gone once timeout milliseconds
 * have passed. Expired entries are dropped only when a lookup reaches them. Both methods lock the
 * dictionary, so they may be called from several threads.
 */
using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// A dictionary whose entries expire timeout milliseconds after they were added.
    /// </summary>
    public class Cache<K, V>
    {
        private readonly int _timeout;
        private readonly Dictionary<K, (V Value, DateTime Added)> _entries = new Dictionary<K, (V Value, DateTime Added)>();

        public Cache(int timeout)
        {
            _timeout = timeout;
        }

        public bool TryGetValue(K key, out V value)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var entry) && (DateTime.UtcNow - entry.Added).TotalMilliseconds < _timeout)
                {
                    value = entry.Value;
                    return true;
                }
                // Removing an absent key does nothing, so this one line covers both the missing
                // and the expired case.
                _entries.Remove(key);
                value = default(V);
                return false;
            }
        }

        public void Add(K key, V value)
        {
            lock (_entries)
            {
                // Adding an existing key replaces its value and restarts its timeout.
                _entries[key] = (value, DateTime.UtcNow);
            }
        }
    }
}
