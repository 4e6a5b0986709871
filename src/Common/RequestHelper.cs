/*
 * Reads fields from the current request's POST body and query string, turning missing or
 * unparsable values into defaults; outside a request every lookup falls back to its default.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Lanravia
{
    /// <summary>
    /// 当前请求POST提交的字段
    /// </summary>
    public static class PostHelper
    {
        private static NameValueCollection Form => HttpContext.Current?.Request.Form ?? new NameValueCollection();

        public static string Get(string key, string defaultValue = "")
        {
            // A missing field gives defaultValue, but a field sent empty gives "".
            return Form[key] ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A missing field reaches TryParse as "" and yields defaultValue, as does text like
            // "12a".
            return int.TryParse(Get(key), out int value) ? value : defaultValue;
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            return long.TryParse(Get(key), out long value) ? value : defaultValue;
        }

        /// <summary>
        /// 数字列表,可以是"1,2,3"也可以是多个同名字段
        /// </summary>
        public static List<long> GetLongList(string key)
        {
            // NameValueCollection joins repeated fields with commas, so both forms split the same
            // way. Zero, negative and unparsable items are dropped, so "3, x,0,5" gives [3, 5];
            // duplicates stay.
            return Get(key).Split(',').Select(x => long.TryParse(x.Trim(), out long value) ? value : 0).Where(x => x > 0).ToList();
        }
    }

    /// <summary>
    /// 当前请求的地址栏参数
    /// </summary>
    public static class GetHelper
    {
        public static string Get(string key, string defaultValue = "")
        {
            return HttpContext.Current?.Request.QueryString[key] ?? defaultValue;
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            return long.TryParse(Get(key), out long value) ? value : defaultValue;
        }
    }
}
