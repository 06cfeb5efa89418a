using System;
using System.Collections.Concurrent;

namespace CommonService.Cache
{
    /// <summary>
    /// In-memory cache keyed by a name and keys.
    /// </summary>
    public static class CacheProc
    {
        private static readonly ConcurrentDictionary<string, Tuple<DateTime, object>> entries =
            new ConcurrentDictionary<string, Tuple<DateTime, object>>();

        /// <returns>The cached value, or null when it is absent or expired.</returns>
        public static T GetCache<T>(string name, string[] keys) where T : class
        {
            Tuple<DateTime, object> entry;
            if (entries.TryGetValue(Key(name, keys), out entry) && entry.Item1 > DateTime.Now)
            {
                return entry.Item2 as T;
            }
            return null;
        }

        /// <param name="time">Seconds the entry lives.</param>
        public static void AddCache(string name, int time, object value, string[] keys)
        {
            entries[Key(name, keys)] = Tuple.Create(DateTime.Now.AddSeconds(time), value);
        }

        /// <summary>
        /// Drops every entry cached under name.
        /// </summary>
        public static void RemoveCache(string name)
        {
            foreach (string key in entries.Keys)
            {
                if (key.StartsWith(name + "|"))
                {
                    entries.TryRemove(key, out _);
                }
            }
        }

        private static string Key(string name, string[] keys)
        {
            return name + "|" + string.Join("|", keys);
        }
    }
}
