namespace Lanravia.Enum
{
    /// <summary>
    /// 表单/搜索栏控件类型
    /// </summary>
    public enum DoNetControl
    {
        /// <summary>
        /// 单行文本框
        /// </summary>
        文本框 = 0,
        /// <summary>
        /// 密码框
        /// </summary>
        密码框 = 1,
        /// <summary>
        /// 只读显示默认值
        /// </summary>
        只读显示 = 2,
        /// <summary>
        /// 下拉框(选项来自SetParam)
        /// </summary>
        DropDownList = 3,
        /// <summary>
        /// 复选框组,值以逗号分隔
        /// </summary>
        checkbox = 4,
        /// <summary>
        /// 图标(图标的css类名)
        /// </summary>
        IsIcon = 5,
        /// <summary>
        /// 只读文本框加复制按钮
        /// </summary>
        IsInputCopy = 6,
        /// <summary>
        /// 日期
        /// </summary>
        Calendar = 7
    }
}
