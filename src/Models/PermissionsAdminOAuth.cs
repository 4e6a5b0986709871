using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 管理员第三方登录
    /// </summary>
    [Serializable]
    public class PermissionsAdminOAuth : IModels
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 平台标识
        /// </summary>
        public string ThirdPartyType { get; set; } = string.Empty;
        /// <summary>
        /// 会员ID
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public virtual PermissionsAdmin PermissionsAdmin { get; set; }
        /// <summary>
        /// 第三方用户的 open id
        /// </summary>
        public string OpenID { get; set; } = string.Empty;
        /// <summary>
        /// 第三方用户的 union id
        /// </summary>
        public string UnionID { get; set; } = string.Empty;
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
