/*
 * Holds the configuration objects that a list grid and its search bar are built from, plus a
 * length check for form fields. GridServiceFun wraps a typed lambda so that a column or row button
 * can pull a value out of any model object. SystemUIHelper.ToResultJson calls GetValue once per
 * row for each visible column and row button. GridColumn, GridButton, GridColumnButton and
 * GridSearch are plain property bags that FlexiGrid collects and turns into data attributes in
 * ToHtml. InputValidator is used on the server by FormValidator.Check, and its Min, Max and
 * Message strings are also copied into the form markup.
 */
using System;
using System.Collections.Generic;
using Lanravia.Enum;

namespace Lanravia
{
    /// <summary>
    /// 表格取值方法:由数据模型得到要显示的值
    /// </summary>
    public class GridServiceFun
    {
        /// <summary>
        /// Creat is the only way to build an instance because the constructor is private, so this
        /// is never null there; GetValue still guards against null.
        /// </summary>
        private readonly Func<object, object> fun;

        private GridServiceFun(Func<object, object> fun)
        {
            this.fun = fun;
        }

        /// <summary>
        /// 创建取值方法
        /// </summary>
        /// <typeparam name="T">数据模型</typeparam>
        /// <param name="fun">取值方法</param>
        public static GridServiceFun Creat<T>(Func<T, object> fun)
        {
            // The wrapper casts the untyped row back to T before calling the caller's lambda. A
            // model of an unrelated type therefore makes the cast throw InvalidCastException
            // rather than return null.
            return new GridServiceFun(m => fun((T)m));
        }

        /// <summary>
        /// 取值
        /// </summary>
        public object GetValue(object model)
        {
            // A null row short-circuits to null. ToResultJson turns that into an empty cell for
            // columns and keeps it as a null entry for row buttons.
            return model == null || fun == null ? null : fun(model);
        }
    }

    /// <summary>
    /// 表格列
    /// </summary>
    public class GridColumn
    {
        /// <summary>表头文字</summary>
        public string Title { get; set; }
        /// <summary>字段名</summary>
        public string Name { get; set; }
        /// <summary>取值方法(值按HTML显示)</summary>
        public GridServiceFun Fun { get; set; }
        /// <summary>是否可排序</summary>
        public bool IsSort { get; set; }
        /// <summary>对齐方式 left/center/right</summary>
        public string Align { get; set; }
        /// <summary>宽度</summary>
        public int Width { get; set; }
        /// <summary>是否隐藏</summary>
        public bool IsHide { get; set; }

        /// <summary>
        /// 表格列
        /// </summary>
        /// <param name="title">表头文字</param>
        /// <param name="name">字段名</param>
        /// <param name="fun">取值方法</param>
        /// <param name="isSort">是否可排序</param>
        /// <param name="align">对齐方式</param>
        /// <param name="width">宽度</param>
        /// <param name="isHide">是否隐藏</param>
        public GridColumn(string title, string name, GridServiceFun fun, bool isSort, string align, int width, bool isHide = false)
        {
            Title = title;
            Name = name;
            Fun = fun;
            IsSort = isSort;
            Align = align;
            Width = width;
            // Hidden columns stay in FlexiGrid.Columns but are filtered out both when the header
            // is rendered and when row cells are built, so the two stay aligned.
            IsHide = isHide;
        }
    }

    /// <summary>
    /// 表格工具栏按钮
    /// </summary>
    public class GridButton
    {
        /// <summary>控制器(打开页面时为页面控制器,提交时为接口控制器)</summary>
        public string Controller { get; set; }
        /// <summary>按钮类型</summary>
        public GridButtonType Type { get; set; }
        /// <summary>按钮名称</summary>
        public string Name { get; set; }
        /// <summary>按钮文字</summary>
        public string Text { get; set; }
        /// <summary>动作(页面或接口名称)</summary>
        public string Action { get; set; }
        /// <summary>图标</summary>
        public string Icon { get; set; }
        /// <summary>附加参数</summary>
        public string Param { get; set; }

        /// <summary>
        /// 表格工具栏按钮
        /// </summary>
        public GridButton(string controller, GridButtonType type, string name, string text, string action, string icon, string param = "")
        {
            // GridButton has no hide flag, so ToHtml renders every toolbar button that was added.
            Controller = controller;
            Type = type;
            Name = name;
            Text = text;
            Action = action;
            Icon = icon;
            Param = param;
        }

        /// <summary>
        /// 是否提交到接口
        /// </summary>
        public bool IsPost => Type == GridButtonType.IsAjax;
    }

    /// <summary>
    /// 表格行内按钮:地址中的 {id} 换成行编号, {value} 换成按钮的值;值为null的行不显示按钮
    /// </summary>
    public class GridColumnButton
    {
        /// <summary>控制器(打开页面时为页面控制器,提交时为接口控制器)</summary>
        public string Controller { get; set; }
        /// <summary>按钮类型</summary>
        public GridColumnButtonType Type { get; set; }
        /// <summary>按钮文字</summary>
        public string Text { get; set; }
        /// <summary>按钮名称</summary>
        public string Name { get; set; }
        /// <summary>取值方法</summary>
        public GridServiceFun Fun { get; set; }
        /// <summary>图标</summary>
        public string Icon { get; set; }
        /// <summary>地址</summary>
        public string Url { get; set; }
        /// <summary>打开方式</summary>
        public string Target { get; set; }
        /// <summary>是否隐藏</summary>
        public bool IsHide { get; set; }
        /// <summary>对齐方式</summary>
        public string Align { get; set; }
        /// <summary>宽度</summary>
        public int Width { get; set; }

        /// <summary>
        /// 表格行内按钮
        /// </summary>
        public GridColumnButton(string controller, GridColumnButtonType type, string text, string name, GridServiceFun fun, string icon, string url, string target = "", bool isHide = false, string align = "center", int width = 60)
        {
            // The controller-less overload below routes here with an empty controller; target,
            // hide, align and width otherwise default to empty, false, center and 60.
            Controller = controller;
            Type = type;
            Text = text;
            Name = name;
            Fun = fun;
            Icon = icon;
            // Url is stored and rendered into data-url with its {id} and {value} markers
            // untouched; nothing in these classes replaces them.
            Url = url;
            Target = target;
            IsHide = isHide;
            Align = align;
            Width = width;
        }

        /// <summary>
        /// 表格行内按钮(地址为完整地址或相对当前页面的地址)
        /// </summary>
        public GridColumnButton(GridColumnButtonType type, string text, string name, GridServiceFun fun, string icon, string url, string target, bool isHide, string align, int width)
            : this("", type, text, name, fun, icon, url, target, isHide, align, width)
        {
        }

        /// <summary>
        /// 是否提交到接口
        /// </summary>
        public bool IsPost => Type == GridColumnButtonType.IsAjax;
    }

    /// <summary>
    /// 表格搜索栏项目
    /// </summary>
    public class GridSearch
    {
        /// <summary>控件类型</summary>
        public DoNetControl Control { get; set; }
        /// <summary>是否在控件前显示标题(否则标题作为提示或下拉框的空选项)</summary>
        public bool ShowTitle { get; set; }
        /// <summary>字段名</summary>
        public string Name { get; set; }
        /// <summary>标题</summary>
        public string Title { get; set; }
        /// <summary>默认值</summary>
        public string DefaultValue { get; set; }
        /// <summary>宽度,0为默认</summary>
        public int Width { get; set; }
        /// <summary>下拉选项(值=>显示文字)</summary>
        public Dictionary<string, string> Param { get; set; }

        /// <summary>
        /// 表格搜索栏项目
        /// </summary>
        public GridSearch(DoNetControl control, bool showTitle, string name, string title, string defaultValue, int width, Dictionary<string, string> param = null)
        {
            Control = control;
            ShowTitle = showTitle;
            Name = name;
            Title = title;
            DefaultValue = defaultValue;
            Width = width;
            // A null option list becomes an empty dictionary, so code that renders the control can
            // enumerate Param without a null check. A dictionary that is passed in is kept by
            // reference, not copied.
            Param = param ?? new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// 表单项验证:值的字符长度须在最小值与最大值之间
    /// </summary>
    public class InputValidator
    {
        /// <summary>验证类型</summary>
        public FormValidType Type { get; set; }
        /// <summary>最小长度</summary>
        public string Min { get; set; }
        /// <summary>最大长度</summary>
        public string Max { get; set; }
        /// <summary>不通过时的提示</summary>
        public string Message { get; set; }

        /// <summary>
        /// 表单项验证
        /// </summary>
        public InputValidator(FormValidType type, string min, string max, string message)
        {
            Type = type;
            Min = min;
            Max = max;
            Message = message;
        }

        /// <summary>
        /// 检查值的长度
        /// </summary>
        public bool IsValid(string value)
        {
            // A null value counts as length 0, so a Min of "1" rejects null as well as an empty
            // string.
            long length = (value ?? "").Length;
            // A bound that doesn't parse as a whole number, including an empty or null string, is
            // ignored. With Min "2" and Max "10", "a" (length 1) fails here, "abc" passes both
            // checks, and an 11-character string fails the next check.
            if (long.TryParse(Min, out long min) && length < min)
            {
                return false;
            }
            if (long.TryParse(Max, out long max) && length > max)
            {
                return false;
            }
            return true;
        }
    }
}
