/*
 * Builds the two back-office UI components, a list grid and an add/edit form. Each is configured
 * through chained setters and then rendered into an HTML string with data attributes, paired with
 * the list of scripts the page must load. Nothing is rendered until ToHtml or ToSetHtml is called,
 * so every setter, including SetLanguage, has to run before that call. The grid markup carries
 * only a loading row, and its rows come as the object SystemUIHelper.ToResultJson builds from the
 * same FlexiGrid. The form's items also serve as the field list for UI.GetPostValue and
 * UI.SetChangeValue, and as the rules FormValidator.Check applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Lanravia.Enum;
using Newtonsoft.Json;
using static Lanravia.UIHtml;

namespace Lanravia
{
    /// <summary>
    /// 后台界面组件:列表表格(FlexiGrid)与添加编辑表单(FormValidator)
    /// </summary>
    public class UIContextBase
    {
        /// <summary>
        /// 创建表格,数据由接口 /api/{webId}/{controller}/{action} 提供
        /// </summary>
        /// <param name="controller">接口控制器</param>
        /// <param name="action">接口动作</param>
        public static FlexiGrid SimpleGrid(string controller, string action)
        {
            return new FlexiGrid(controller, action);
        }

        /// <summary>
        /// 创建表单
        /// </summary>
        /// <param name="title">表单标题</param>
        /// <param name="name">表单名称</param>
        public static FormValidator SimpleFormValidator(string title, string name)
        {
            return new FormValidator(title, name);
        }

        /// <summary>
        /// 翻译表中译文不为空的项(给页面脚本翻译提示信息)
        /// </summary>
        internal static string TranslateJson(IDictionary<string, string> map)
        {
            // Entries with a null or empty translation are dropped, so {"a":"x","b":""} serializes
            // as {"a":"x"}, and a null map gives {}. ToHtml and ToSetHtml put this JSON in
            // data-translate.
            return JsonConvert.SerializeObject(map == null ? new Dictionary<string, string>() : map.Where(x => !string.IsNullOrEmpty(x.Value)).ToDictionary(x => x.Key, x => x.Value));
        }

        /// <summary>
        /// 列表表格
        /// </summary>
        public class FlexiGrid
        {
            /// <summary>
            /// All four maps stay null until SetLanguage is called; TranslateJson turns a null map
            /// into an empty JSON object.
            /// </summary>
            private IDictionary<string, string> searchTranslate, buttonTranslate, gridTranslate, alertTranslate;

            /// <summary>接口控制器</summary>
            public string Controller { get; private set; }
            /// <summary>接口动作</summary>
            public string Action { get; private set; }
            /// <summary>是否分页</summary>
            public bool UsePager { get; private set; }
            /// <summary>每页条数</summary>
            public int PageSize { get; set; } = 20;
            /// <summary>语言</summary>
            public string Language { get; private set; } = "";
            /// <summary>列</summary>
            public List<GridColumn> Columns { get; } = new List<GridColumn>();
            /// <summary>工具栏按钮</summary>
            public List<GridButton> Buttons { get; } = new List<GridButton>();
            /// <summary>行内按钮</summary>
            public List<GridColumnButton> ColumnButtons { get; } = new List<GridColumnButton>();
            /// <summary>搜索栏</summary>
            public List<GridSearch> Searches { get; } = new List<GridSearch>();

            /// <summary>
            /// 列表表格
            /// </summary>
            public FlexiGrid(string controller, string action)
            {
                Controller = controller;
                Action = action;
            }

            /// <summary>
            /// 设置是否分页
            /// </summary>
            public FlexiGrid SetUsePager(bool usePager)
            {
                // Without SetUsePager(true), the grid renders no pager container and data-pager is
                // "false".
                UsePager = usePager;
                return this;
            }

            /// <summary>
            /// 添加列
            /// </summary>
            public FlexiGrid AddGridColumn(GridColumn column)
            {
                // Columns keep insertion order, which is the header order. The list is also
                // public, so callers can add to it directly.
                Columns.Add(column);
                return this;
            }

            /// <summary>
            /// 添加工具栏按钮
            /// </summary>
            public FlexiGrid AddGridButton(GridButton button)
            {
                Buttons.Add(button);
                return this;
            }

            /// <summary>
            /// 添加行内按钮
            /// </summary>
            public FlexiGrid AddGridColumnButton(GridColumnButton button)
            {
                // Row buttons always render after all data columns, whenever they are added
                // relative to the columns.
                ColumnButtons.Add(button);
                return this;
            }

            /// <summary>
            /// 添加搜索项
            /// </summary>
            public FlexiGrid AddGridSearch(GridSearch search)
            {
                Searches.Add(search);
                return this;
            }

            /// <summary>
            /// 设置语言与翻译(原文=>译文,译文为空时显示原文)
            /// </summary>
            /// <param name="language">语言</param>
            /// <param name="searchTranslate">搜索栏翻译</param>
            /// <param name="buttonTranslate">按钮翻译</param>
            /// <param name="gridTranslate">表头翻译</param>
            /// <param name="alertTranslate">提示信息翻译</param>
            public FlexiGrid SetLanguage(string language, IDictionary<string, string> searchTranslate, IDictionary<string, string> buttonTranslate, IDictionary<string, string> gridTranslate, IDictionary<string, string> alertTranslate)
            {
                // A null language becomes empty, so data-lang always has a value. The maps are
                // kept by reference, so later edits to them show up in any later rendering.
                Language = language ?? "";
                this.searchTranslate = searchTranslate;
                this.buttonTranslate = buttonTranslate;
                this.gridTranslate = gridTranslate;
                this.alertTranslate = alertTranslate;
                return this;
            }

            /// <summary>
            /// 输出表格:Key 需要的脚本, Value 表格HTML(数据由页面脚本从接口读取)
            /// </summary>
            public KeyValuePair<List<string>, string> ToHtml()
            {
                // A checkbox column is added only when at least one toolbar button has IsPost set;
                // buttons of other types alone don't add it.
                bool hasCheck = Buttons.Any(x => x.IsPost);
                // Hidden columns and row buttons are filtered once here, so the header cells and
                // the colspan below count the same set.
                var columns = Columns.Where(x => !x.IsHide).ToList();
                var columnButtons = ColumnButtons.Where(x => !x.IsHide).ToList();
                StringBuilder html = new StringBuilder();
                // Every configured string goes through E before it is placed in an attribute;
                // PageSize is an int and is written directly.
                html.Append("<div class=\"lr-grid\" data-controller=\"" + E(Controller) + "\" data-action=\"" + E(Action) + "\" data-pager=\"" + (UsePager ? "true" : "false")
                    + "\" data-rp=\"" + PageSize + "\" data-lang=\"" + E(Language) + "\" data-translate=\"" + E(TranslateJson(alertTranslate)) + "\">");
                // The search form is written only when there are search items. Search items have
                // no hide flag, so all of them appear.
                if (Searches.Count > 0)
                {
                    html.Append("<form class=\"lr-search\">");
                    foreach (var search in Searches)
                    {
                        string title = T(searchTranslate, search.Title);
                        // With ShowTitle on, the title is written in a span, an empty string is
                        // passed as the fifth argument to Control and the translated "请选择" as the
                        // sixth. With ShowTitle off, the title is passed in both places.
                        html.Append("<label class=\"lr-search-item\">" + (search.ShowTitle ? "<span>" + E(title) + "</span> " : "")
                            + Control(search.Control, search.Name, search.DefaultValue, search.Param, search.ShowTitle ? "" : title,
                                search.ShowTitle ? T(searchTranslate, "请选择") : title, "", search.Width, false) + "</label> ");
                    }
                    // The search button text is translated with searchTranslate, not
                    // buttonTranslate.
                    html.Append("<button type=\"submit\" class=\"lr-btn\">" + E(T(searchTranslate, "搜索")) + "</button></form>");
                }
                if (Buttons.Count > 0)
                {
                    html.Append("<div class=\"lr-toolbar\">");
                    foreach (var button in Buttons)
                    {
                        // The icon name is appended to the lr-icon- class prefix, so an icon "add"
                        // yields class lr-icon-add. data-kind is "post" for IsAjax buttons and
                        // "open" for every other type.
                        html.Append("<button type=\"button\" class=\"lr-btn lr-gbtn lr-icon-" + E(button.Icon) + "\" data-kind=\"" + (button.IsPost ? "post" : "open") + "\" data-controller=\"" + E(button.Controller)
                            + "\" data-action=\"" + E(button.Action) + "\" data-name=\"" + E(button.Name) + "\">" + E(T(buttonTranslate, button.Text)) + "</button> ");
                    }
                    html.Append("</div>");
                }
                html.Append("<table class=\"lr-table\"><thead><tr>");
                if (hasCheck)
                {
                    html.Append("<th class=\"lr-check-col\"><input type=\"checkbox\" class=\"lr-checkall\" /></th>");
                }
                foreach (var column in columns)
                {
                    // Header cells carry the field Name in data-field, which matches the keys of
                    // the cells dictionary that ToResultJson builds for each row.
                    html.Append("<th data-field=\"" + E(column.Name) + "\" data-align=\"" + E(column.Align) + "\"" + Width(column.Width) + ">" + E(T(gridTranslate, column.Title)) + "</th>");
                }
                foreach (var button in columnButtons)
                {
                    // Row buttons keep their raw Url in data-url, and their translated text
                    // appears both in data-text and as the header label.
                    html.Append("<th class=\"lr-colbtn\" data-name=\"" + E(button.Name) + "\" data-kind=\"" + (button.IsPost ? "post" : "open") + "\" data-controller=\"" + E(button.Controller)
                        + "\" data-url=\"" + E(button.Url) + "\" data-target=\"" + E(button.Target) + "\" data-icon=\"" + E(button.Icon) + "\" data-align=\"" + E(button.Align)
                        + "\" data-text=\"" + E(T(buttonTranslate, button.Text)) + "\"" + Width(button.Width) + ">" + E(T(buttonTranslate, button.Text)) + "</th>");
                }
                // colspan covers every header cell. For example, 3 visible columns, 1 visible row
                // button and a checkbox column give 3 + 1 + 1 = 5.
                html.Append("</tr></thead><tbody><tr><td class=\"lr-empty\" colspan=\"" + (columns.Count + columnButtons.Count + (hasCheck ? 1 : 0)) + "\">"
                    + E(T(alertTranslate, "加载中...")) + "</td></tr></tbody></table>");
                if (UsePager)
                {
                    html.Append("<div class=\"lr-pager\"></div>");
                }
                html.Append("</div>");
                // The script list is always the full back-office set, whatever options were
                // chosen.
                return new KeyValuePair<List<string>, string>(SystemUIHelper.GetRequiredScriptList(true), html.ToString());
            }
        }

        /// <summary>
        /// 添加编辑表单与验证
        /// </summary>
        public class FormValidator
        {
            /// <summary>
            /// Items keep insertion order, which is both the render order and the order in which
            /// Check stops at the first failure.
            /// </summary>
            private readonly List<FormValidatorItem> items = new List<FormValidatorItem>();
            /// <summary>
            /// Stays null until SetLanguage is called; unlike the grid, the form uses this one map
            /// for labels, hints, messages and button texts.
            /// </summary>
            private IDictionary<string, string> translate;

            /// <summary>表单标题</summary>
            public string Title { get; private set; }
            /// <summary>表单名称</summary>
            public string Name { get; private set; }
            /// <summary>分组</summary>
            public string Group { get; private set; } = "";
            /// <summary>提交的接口控制器</summary>
            public string PostController { get; private set; } = "";
            /// <summary>提交的接口动作</summary>
            public string PostAction { get; private set; } = "";
            /// <summary>语言</summary>
            public string Language { get; private set; } = "";

            /// <summary>
            /// 表单
            /// </summary>
            public FormValidator(string title, string name)
            {
                Title = title;
                Name = name;
            }

            /// <summary>
            /// 表单项
            /// </summary>
            public FormValidatorItem[] formValidatorArray => items.ToArray();

            /// <summary>
            /// 表单项(同 formValidatorArray)
            /// </summary>
            public FormValidatorItem[] GetFormValidatorItemArray()
            {
                // Each call builds a new array, so changing the array doesn't change the form. The
                // items inside are the same objects, though, and edits to them do show up.
                return formValidatorArray;
            }

            /// <summary>
            /// 设置分组
            /// </summary>
            public FormValidator SetGroup(string group)
            {
                Group = group ?? "";
                return this;
            }

            /// <summary>
            /// 添加表单项
            /// </summary>
            public FormValidator AddFormValidatorItem(Action<FormValidatorItem> builder)
            {
                // A fresh item is handed to the builder and added even if the builder is null or
                // never calls Creat. Such an item has an empty Name and is skipped by Check,
                // ToSetHtml and the UI helpers.
                var item = new FormValidatorItem();
                builder?.Invoke(item);
                items.Add(item);
                return this;
            }

            /// <summary>
            /// 设置表单提交到的接口 /api/{webId}/{controller}/{action}
            /// </summary>
            public FormValidator SetPostFormValidator(string controller, string action)
            {
                // A null controller or action becomes an empty string, which is also what the form
                // renders if this is never called.
                PostController = controller ?? "";
                PostAction = action ?? "";
                return this;
            }

            /// <summary>
            /// 设置语言与翻译(原文=>译文,译文为空时显示原文)
            /// </summary>
            public FormValidator SetLanguage(string language, IDictionary<string, string> translate)
            {
                Language = language ?? "";
                this.translate = translate;
                return this;
            }

            /// <summary>
            /// 验证模型:某项的值长度不在验证范围内时返回该项的提示
            /// </summary>
            public ResultModel Check(object model)
            {
                // Every path returns through result.Set: code 1000 for a null model, 10001 plus
                // the item Name for a failed rule, and 0 on success.
                ResultModel result = new ResultModel(Name);
                if (model == null)
                {
                    return result.Set(false, 1000, T(translate, "获取信息失败！"));
                }
                // Only items that have both a rule and a Name are checked, in insertion order. A
                // Name with no readable property on the model is skipped, so a misspelt Name
                // disables its rule without any error.
                foreach (var item in items.Where(x => x.InputValidator != null && !string.IsNullOrEmpty(x.Name)))
                {
                    PropertyInfo property = model.GetType().GetProperty(item.Name);
                    if (property == null || !property.CanRead)
                    {
                        continue;
                    }
                    // The property value is turned into a string with ToStr before the length
                    // check. The first failing item ends the loop, so later failures are not
                    // reported.
                    if (!item.InputValidator.IsValid(ToStr(property.GetValue(model))))
                    {
                        return result.Set(false, 10001, T(translate, item.InputValidator.Message), item.Name);
                    }
                }
                return result.Set(true, 0, T(translate, "验证成功！"));
            }

            /// <summary>
            /// 输出表单:Key 需要的脚本, Value 表单HTML(模型的值,为空时显示默认值)
            /// </summary>
            public KeyValuePair<List<string>, string> ToSetHtml(object model)
            {
                StringBuilder html = new StringBuilder();
                html.Append("<form class=\"lr-form\" method=\"post\" data-name=\"" + E(Name) + "\" data-group=\"" + E(Group) + "\" data-controller=\"" + E(PostController)
                    + "\" data-action=\"" + E(PostAction) + "\" data-lang=\"" + E(Language) + "\" data-translate=\"" + E(TranslateJson(translate)) + "\">");
                html.Append("<fieldset><legend>" + E(T(translate, Title)) + "</legend>");
                // model may be null for an empty add form; the null-conditional calls then leave
                // idProperty and every field property null.
                PropertyInfo idProperty = model?.GetType().GetProperty("ID");
                // The hidden id is written only when ID parses as a positive whole number. A new
                // model with ID 0 gets no id field, and neither does a non-numeric ID such as a
                // Guid.
                if (idProperty != null && long.TryParse(ToStr(idProperty.GetValue(model)), out long id) && id > 0)
                {
                    html.Append("<input type=\"hidden\" name=\"id\" value=\"" + id + "\" />");
                }
                foreach (var item in items.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    string value = null;
                    PropertyInfo property = model?.GetType().GetProperty(item.Name);
                    // Indexer properties are excluded because calling GetValue on them without
                    // index arguments would throw.
                    if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        value = ToStr(property.GetValue(model));
                    }
                    // The default replaces the model value when that value is empty. For 只读显示 and
                    // IsInputCopy controls it replaces the value even when the model has one. An
                    // empty default never overwrites anything.
                    if (string.IsNullOrEmpty(value) || item.Control == DoNetControl.只读显示 || item.Control == DoNetControl.IsInputCopy)
                    {
                        value = string.IsNullOrEmpty(item.DefaultValue) ? value : item.DefaultValue;
                    }
                    // The hint is translated once and reused in data-hint, in the Control call and
                    // in the tip span.
                    string hint = T(translate, item.Hint);
                    html.Append("<div class=\"lr-item\" data-name=\"" + E(item.Name) + "\"");
                    // Validation bounds are copied into data attributes as their raw strings, so
                    // the markup carries the same Min and Max that Check uses.
                    if (item.InputValidator != null)
                    {
                        html.Append(" data-min=\"" + E(item.InputValidator.Min) + "\" data-max=\"" + E(item.InputValidator.Max) + "\" data-msg=\"" + E(T(translate, item.InputValidator.Message)) + "\"");
                    }
                    html.Append(" data-hint=\"" + E(hint) + "\" data-focus=\"" + E(T(translate, item.FocusText)) + "\" data-error=\"" + E(T(translate, item.ErrorText)) + "\">");
                    // Checkbox and 只读显示 labels get no for attribute; for every other control, the
                    // label's for attribute is the item Name.
                    html.Append("<label class=\"lr-label\"" + (item.Control == DoNetControl.checkbox || item.Control == DoNetControl.只读显示 ? "" : " for=\"" + E(item.Name) + "\"") + ">" + E(T(translate, item.Label)) + "</label>");
                    // Form controls are given width 0 and a final flag of true, whereas grid
                    // search controls pass their own Width and false.
                    html.Append("<div class=\"lr-field\">" + Control(item.Control, item.Name, value, item.Param, hint, T(translate, "请选择"), T(translate, "复制"), 0, true) + "</div>");
                    html.Append("<span class=\"lr-tip\">" + E(hint) + "</span></div>");
                }
                html.Append("</fieldset><div class=\"lr-actions\"><button type=\"submit\" class=\"lr-btn lr-primary\">" + E(T(translate, "提交")) + "</button> <button type=\"button\" class=\"lr-btn lr-back\">"
                    + E(T(translate, "返回")) + "</button></div></form>");
                return new KeyValuePair<List<string>, string>(SystemUIHelper.GetRequiredScriptList(true), html.ToString());
            }
        }

        /// <summary>
        /// 表单项(构建器)
        /// </summary>
        public class FormValidatorItem
        {
            /// <summary>标题</summary>
            public string Label { get; private set; } = "";
            /// <summary>字段名(模型属性名)</summary>
            public string Name { get; private set; } = "";
            /// <summary>控件类型</summary>
            public DoNetControl Control { get; private set; } = DoNetControl.文本框;
            /// <summary>默认值</summary>
            public string DefaultValue { get; private set; } = "";
            /// <summary>选项(值=>显示文字)</summary>
            public Dictionary<string, string> Param { get; private set; } = new Dictionary<string, string>();
            /// <summary>提示</summary>
            public string Hint { get; private set; } = "";
            /// <summary>获得焦点时的提示</summary>
            public string FocusText { get; private set; } = "";
            /// <summary>为空或出错时的提示</summary>
            public string ErrorText { get; private set; } = "";
            /// <summary>验证</summary>
            public InputValidator InputValidator { get; private set; }

            /// <summary>
            /// 设置模型属性对应的表单项
            /// </summary>
            /// <typeparam name="T">模型</typeparam>
            /// <param name="label">标题</param>
            /// <param name="property">属性</param>
            /// <param name="control">控件类型,默认文本框</param>
            public FormValidatorItem Creat<T>(string label, Expression<Func<T, object>> property, DoNetControl control = DoNetControl.文本框)
            {
                // A null expression gives an empty name, as does a body that isn't a plain member
                // access.
                Expression body = property?.Body;
                // A value-type property such as an int is boxed to object, so the lambda body is a
                // Convert node wrapping the member access. Unwrapping it lets x => x.Age yield
                // "Age".
                if (body is UnaryExpression unary)
                {
                    body = unary.Operand;
                }
                // Only the last member name is used, so x => x.Address.City yields "City", not a
                // path.
                return Creat(label, (body as MemberExpression)?.Member.Name ?? "", control);
            }

            /// <summary>
            /// 设置表单项
            /// </summary>
            /// <param name="label">标题</param>
            /// <param name="name">字段名</param>
            /// <param name="control">控件类型</param>
            public FormValidatorItem Creat(string label, string name, DoNetControl control)
            {
                // Calling Creat again overwrites Label, Name and Control but keeps everything else
                // set so far.
                Label = label ?? "";
                Name = name ?? "";
                Control = control;
                return this;
            }

            /// <summary>
            /// 设置默认值
            /// </summary>
            public FormValidatorItem SetDefaultValue(string value)
            {
                DefaultValue = value ?? "";
                return this;
            }

            /// <summary>
            /// 设置选项(值=>显示文字)
            /// </summary>
            public FormValidatorItem SetParam(Dictionary<string, string> param)
            {
                // The dictionary is kept by reference, so later changes to it appear in the
                // rendered options.
                Param = param ?? new Dictionary<string, string>();
                return this;
            }

            /// <summary>
            /// 设置提示
            /// </summary>
            /// <param name="hint">提示</param>
            /// <param name="focusText">获得焦点时的提示</param>
            /// <param name="errorText">为空或出错时的提示</param>
            public FormValidatorItem SetOnShow(string hint, string focusText, string errorText)
            {
                Hint = hint ?? "";
                FocusText = focusText ?? "";
                ErrorText = errorText ?? "";
                return this;
            }

            /// <summary>
            /// 设置验证
            /// </summary>
            public FormValidatorItem SetInputValidator(InputValidator inputValidator)
            {
                // Passing null removes validation for this item: Check skips it, and no data-min,
                // data-max or data-msg attributes are rendered.
                InputValidator = inputValidator;
                return this;
            }
        }
    }
}
