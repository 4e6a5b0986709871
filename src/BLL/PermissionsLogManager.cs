/*
 * Writes admin operation logs and supplies the admin list for log search. Display names for log
 * types come from LogTypes, which is built once on first use by instantiating every concrete
 * IPermissionsLogType that has a parameterless constructor and merging what its RegistTo returns.
 * Insert looks up the enum's name in that map and falls back to the name itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanravia.DAL;
using Lanravia.Models;

namespace Lanravia.BLL
{
    /// <summary>
    /// 管理员操作日志
    /// </summary>
    public static class PermissionsLogManager
    {
        public const string Command = "PermissionsLog";

        /// <summary>
        /// 全部 IPermissionsLogType 注册的日志类型(标识=>名称)
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> LogTypes = new Lazy<Dictionary<string, string>>(() =>
        {
            var list = new Dictionary<string, string>();
            foreach (Type type in AssemblyHelper.GetItemClassTypes(typeof(IPermissionsLogType))
                .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).Distinct())
            {
                // A RegistTo that returns null adds nothing; when two types register the same key,
                // the one enumerated later overwrites the earlier name.
                foreach (var item in ((IPermissionsLogType)Activator.CreateInstance(type)).RegistTo() ?? new MyDictionary<string, string>())
                {
                    list[item.Key] = item.Value;
                }
            }
            return list;
        });

        /// <summary>
        /// 写入一条操作日志
        /// </summary>
        /// <param name="logType">日志类型(枚举)</param>
        /// <param name="userId">管理员ID</param>
        /// <param name="userName">登录名</param>
        /// <param name="name">姓名</param>
        /// <param name="message">操作内容</param>
        public static ResultModel Insert(System.Enum logType, long userId, string userName, string name, string message)
        {
            ResultModel result = new ResultModel(Command);
            if (logType == null)
            {
                return result.Set(false, 1000, "获取信息失败！");
            }
            // The enum member name is both the lookup key and LogKey, while Convert.ToInt32 stores
            // the member's numeric value in LogType.
            string logKey = logType.ToString();
            PermissionsLog model = new PermissionsLog()
            {
                LogType = Convert.ToInt32(logType),
                LogKey = logKey,
                LogName = LogTypes.Value.GetStringValue(logKey, logKey),
                UserID = userId,
                UserName = userName ?? "",
                Name = name ?? "",
                Message = message ?? "",
                AddIp = IPUrlHelper.GetIP() ?? "",
                AddTime = DateTime.Now
            };
            model.ID = PermissionsLogServices.Insert(model);
            // PermissionsLogServices.Insert returns -1 on failure, so only a positive ID counts as
            // success; code 1002 marks success here.
            return model.ID > 0 ? result.Set(true, 1002, "操作成功！", model) : result.Set(false, 1003, "操作失败！");
        }

        /// <summary>
        /// 管理员键值对(ID=>姓名),用于搜索下拉框
        /// </summary>
        public static Dictionary<string, string> GetPermissionsAdminDictionary()
        {
            // IDs are the primary key, so ToDictionary meets no duplicate key; the filter ID > 0
            // drops any row with a zero or negative ID.
            return PermissionsAdminServices.GetAllList(0, m => m.ID > 0, m => m.ID, false)
                .ToDictionary(m => m.ID.ToString(), m => m.Name);
        }
    }
}
