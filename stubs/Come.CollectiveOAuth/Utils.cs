// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方写出用到的成员。
using System;

namespace Come.CollectiveOAuth.Utils
{
    public static class AuthStateUtils
    {
        /// <summary>
        /// 每次生成一个新的随机 state。
        /// </summary>
        public static string createState() => Guid.NewGuid().ToString("N");
    }
}
