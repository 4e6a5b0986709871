namespace Lanravia.PermissionsLogType
{
    /// <summary>
    /// 第三方授配日志记录类型:8,系统管理
    /// </summary>
    public enum ThirtPartyOAuthBinderConfigLogType
    {
        /// <summary>
        /// 授权绑定配置
        /// </summary>
        ThirtPartyOAuthBinderConfig = 8,
    }
    /// <summary>
    /// 第三方授配日志记录类型:8,系统管理
    /// </summary>
    public enum ThirtPartyOAuthConfigLogType
    {
        /// <summary>
        /// 第三方授权配置
        /// </summary>
        ThirtPartyOAuthConfig = 8,
    }
}
