using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 管理员操作日志
    /// </summary>
    [Serializable]
    public class PermissionsLog : IModels
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 日志类型值
        /// </summary>
        public int LogType { get; set; }
        /// <summary>
        /// 日志类型标识(枚举名称)
        /// </summary>
        public string LogKey { get; set; } = string.Empty;
        /// <summary>
        /// 日志类型名称
        /// </summary>
        public string LogName { get; set; } = string.Empty;
        /// <summary>
        /// 管理员ID
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 登录名
        /// </summary>
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 操作内容
        /// </summary>
        public string Message { get; set; } = string.Empty;
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 添加IP
        /// </summary>
        public string AddIp { get; set; } = string.Empty;
    }
}
