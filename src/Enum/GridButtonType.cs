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
        /// 打开页面(别名)
        /// </summary>
        add = IsOpen,
        /// <summary>
        /// 把选中行的编号(id)提交到接口后刷新
        /// </summary>
        IsAjax = 1,
        /// <summary>
        /// 提交到接口(别名)
        /// </summary>
        delete = IsAjax,
        /// <summary>
        /// 提交到接口(别名)
        /// </summary>
        ExecuteMultiple = IsAjax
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
        /// 打开页面(别名)
        /// </summary>
        IsLink = IsOpen,
        /// <summary>
        /// 打开页面(别名)
        /// </summary>
        url = IsOpen,
        /// <summary>
        /// 把地址中的参数提交到接口后刷新
        /// </summary>
        IsAjax = 1,
        /// <summary>
        /// 提交到接口(别名)
        /// </summary>
        Submit = IsAjax
    }
}
