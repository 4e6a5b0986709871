namespace Lanravia.Enum
{
    /// <summary>
    /// 表单验证类型
    /// </summary>
    public enum FormValidType
    {
        /// <summary>
        /// 字符长度在最小值与最大值之间
        /// </summary>
        Strlen = 0
    }
}
