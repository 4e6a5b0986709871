/*
 * Thin wrapper over the process-wide MemoryCache.Default; its entries never expire by time and are
 * removed by key prefix.
 */
using System;
using System.Linq;
using System.Runtime.Caching;

namespace Lanravia
{
    /// <summary>
    /// 进程内缓存
    /// </summary>
    public static class CacheHelper
    {
        private static readonly MemoryCache Cache = MemoryCache.Default;

        public static object Get(string key)
        {
            return Cache.Get(key);
        }

        public static T Get<T>(string key) where T : class
        {
            return Cache.Get(key) as T;
        }

        public static void Set(string key, object value)
        {
            // A null value is not stored, so a later Get returns null just as it does for a
            // missing key.
            if (value != null)
            {
                Cache.Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
            }
        }

        /// <summary>
        /// 删除以指定前缀开头的全部缓存
        /// </summary>
        public static void RemoveStart(string prefix)
        {
            // Keys are collected into a list before any is removed. The match is ordinal and by
            // prefix only, so the prefix WebInfo_Cache_1 also removes WebInfo_Cache_12.
            foreach (var key in Cache.Select(x => x.Key).Where(x => x.StartsWith(prefix, StringComparison.Ordinal)).ToList())
            {
                Cache.Remove(key);
            }
        }
    }
}
