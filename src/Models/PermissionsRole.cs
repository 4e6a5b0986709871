using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 管理员角色
    /// </summary>
    [Serializable]
    public class PermissionsRole : IModels
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 角色名称
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// 菜单权限,多个之间用逗号隔开
        /// </summary>
        public string Menus { get; set; } = string.Empty;
    }
}
