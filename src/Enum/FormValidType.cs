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
        Normal = 0,
        /// <summary>
        /// 字符长度在最小值与最大值之间(别名)
        /// </summary>
        Str = Normal,
        /// <summary>
        /// 字符长度在最小值与最大值之间(别名)
        /// </summary>
        Strlen = Normal,
        /// <summary>
        /// 字符长度在最小值与最大值之间(别名)
        /// </summary>
        range = Normal,
        /// <summary>
        /// 字符长度在最小值与最大值之间(别名)
        /// </summary>
        Ignore = Normal
    }
}
