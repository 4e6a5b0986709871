namespace Lanravia.Enum
{
    /// <summary>
    /// 表格工具栏按钮类型
    /// </summary>
    public enum GridButtonType
    {
        /// <summary>
        /// 打开页面
        /// </summary>
        IsOpen = 0,
        /// <summary>
        /// 把选中行的编号(id)提交到接口后刷新
        /// </summary>
        IsAjax = 1
    }

    /// <summary>
    /// 表格行内按钮类型
    /// </summary>
    public enum GridColumnButtonType
    {
        /// <summary>
        /// 打开页面
        /// </summary>
        IsOpen = 0,
        /// <summary>
        /// 把地址中的参数提交到接口后刷新
        /// </summary>
        IsAjax = 1
    }
}
