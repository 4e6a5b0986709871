namespace Lanravia
{
    /// <summary>
    /// 管理员操作日志类型注册:日志类型标识(枚举名称)=>显示名称
    /// </summary>
    public interface IPermissionsLogType
    {
        /// <summary>
        /// 本模块的日志类型
        /// </summary>
        MyDictionary<string, string> RegistTo();
    }
}
