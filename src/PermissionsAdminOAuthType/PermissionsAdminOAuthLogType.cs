namespace Lanravia.PermissionsAdminOAuthType
{
    /// <summary>
    /// 管理员授权绑定日志记录类型:8,系统管理
    /// </summary>
    public enum PermissionsAdminOAuthLogType
    {
        /// <summary>
        /// 管理员授权绑定列表
        /// </summary>
        PermissionsAdminOAuthList = 8,
    }
}
