// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方写出用到的成员。
using System;
using System.Collections.Concurrent;

namespace Come.CollectiveOAuth.Cache
{
    /// <summary>
    /// state 的缓存。
    /// </summary>
    public interface IAuthStateCache
    {
        /// <summary>存入，过期时间为默认值</summary>
        void cache(string key, string value);
        /// <summary>取出并删除（state 只能用一次）；不存在或已过期时返回 null</summary>
        string take(string key);
    }

    /// <summary>
    /// 默认 state 缓存：所有实例共用同一个静态存储（每次工厂调用都会 new 一个），默认 3 分钟过期。
    /// </summary>
    public class DefaultAuthStateCache : IAuthStateCache
    {
        /// <summary>默认过期时间（毫秒）</summary>
        public const long DefaultTimeout = 3 * 60 * 1000;

        private static readonly ConcurrentDictionary<string, Tuple<string, DateTime>> Store =
            new ConcurrentDictionary<string, Tuple<string, DateTime>>();

        public void cache(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return;
            var now = DateTime.UtcNow;
            // 顺便清掉已过期的，避免无限增长
            foreach (var item in Store)
            {
                if (item.Value.Item2 <= now) Store.TryRemove(item.Key, out _);
            }
            Store[key] = Tuple.Create(value, now.AddMilliseconds(DefaultTimeout));
        }

        public string take(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (Store.TryRemove(key, out var entry) && entry.Item2 > DateTime.UtcNow)
            {
                return entry.Item1;
            }
            return null;
        }
    }
}
