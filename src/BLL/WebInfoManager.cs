/*
 * Reads sites through the process cache under the key WebInfo_Cache_{id}, for example
 * WebInfo_Cache_3, and goes to the database only on a miss.
 */
using Lanravia.DAL;
using Lanravia.Models;

namespace Lanravia.BLL
{
    /// <summary>
    /// 站点
    /// </summary>
    public static class WebInfoManager
    {
        public const string Command = "WebInfo";

        /// <summary>
        /// 从缓存中获取站点,缓存中没有时读数据库
        /// </summary>
        public static WebInfo GetModelbyCacheId(long id)
        {
            WebInfo model = CacheHelper.Get<WebInfo>(Command + "_Cache_" + id);
            if (model == null)
            {
                // A cached site has no expiry, so later database changes are not seen while the
                // entry stays cached.
                model = WebInfoServices.GetModelbyId(id);
                // A missing site is not cached.
                CacheHelper.Set(Command + "_Cache_" + id, model);
            }
            return model;
        }

        /// <summary>
        /// 站点存在且已启用时返回true,否则应显示404
        /// </summary>
        public static bool Check404(WebInfo model)
        {
            // Null and disabled sites both return false.
            return model != null && model.Status;
        }
    }
}
