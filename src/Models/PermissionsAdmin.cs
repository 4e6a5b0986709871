using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 管理员
    /// </summary>
    [Serializable]
    public class PermissionsAdmin : IModels
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 登录名
        /// </summary>
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// 角色ID
        /// </summary>
        public long PermissionsRoleID { get; set; }
        /// <summary>
        /// 角色
        /// </summary>
        public virtual PermissionsRole PermissionsRole { get; set; }
    }
}
