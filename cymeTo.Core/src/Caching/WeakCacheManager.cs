using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.Core.Caching
{
    /// <summary>
    /// A process-wide cache of computed objects held by weak references: an entry lives only as
    /// long as something else keeps its object, then Get returns null and the caller recomputes.
    /// </summary>
    public class WeakCacheManager
    {
        private static readonly Dictionary<string, WeakReference> entries = new Dictionary<string, WeakReference>();
        private static int purgeAt = 64;

        public static T Get<T>(string key) where T : class
        {
            lock (entries)
            {
                WeakReference reference;
                if (!entries.TryGetValue(key, out reference))
                {
                    return null;
                }
                T value = reference.Target as T;
                if (value == null)
                {
                    entries.Remove(key);
                }
                return value;
            }
        }

        public static void Put<T>(string key, T value) where T : class
        {
            lock (entries)
            {
                if (value == null)
                {
                    entries.Remove(key);
                    return;
                }
                entries[key] = new WeakReference(value);
                if (entries.Count >= purgeAt)
                {
                    // Drops the keys whose objects were collected, so the table does not grow
                    // with every key ever used.
                    foreach (string dead in entries.Where(e => !e.Value.IsAlive).Select(e => e.Key).ToList())
                    {
                        entries.Remove(dead);
                    }
                    purgeAt = Math.Max(64, entries.Count * 2);
                }
            }
        }
    }
}
