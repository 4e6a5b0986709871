/*
 * Small helpers for building query conditions, reading dictionaries and merging lists.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Lanravia
{
    /// <summary>
    /// 常用扩展
    /// </summary>
    public static class MyExtensions
    {
        /// <summary>
        /// 恒为真的条件,用于拼接查询
        /// </summary>
        public static Expression<Func<T, bool>> True<T>()
        {
            return m => true;
        }

        /// <summary>
        /// 两个条件同时成立
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            // The right condition is invoked with the left condition's parameters, so both test
            // the same item inside a single lambda.
            var body = Expression.Invoke(right, left.Parameters);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), left.Parameters);
        }

        /// <summary>
        /// 取字典值,没有时返回默认值
        /// </summary>
        public static string GetStringValue(this IDictionary<string, string> dictionary, string key, string defaultValue)
        {
            // A null key or a null dictionary gives defaultValue instead of throwing.
            return key != null && dictionary != null && dictionary.TryGetValue(key, out string value) ? value : defaultValue;
        }

        /// <summary>
        /// 合并列表:已有的项被覆盖(移到新位置),没有的追加
        /// </summary>
        public static List<T> Lanravia_AddRangeOrCover<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Remove takes out only the first equal item. Merging [b, d] into [a, b, c]
                    // gives [a, c, b, d], and an item repeated in items ends up once, at the end.
                    list.Remove(item);
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
