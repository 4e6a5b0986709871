using System;
using System.Globalization;

namespace Lanravia
{
    /// <summary>
    /// 时间处理
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// 数据库可保存的最小时间
        /// </summary>
        public static readonly DateTime SqlDateTimeMin = new DateTime(1753, 1, 1);

        /// <summary>
        /// 格式化时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string FormatTime(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
