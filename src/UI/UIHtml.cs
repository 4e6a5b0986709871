/*
 * Static helpers turn values into HTML-encoded text and build the markup of one form control.
 * ToStr gives null for null, formats DateTime through FormatTime and prints everything else with
 * the invariant culture. E encodes that result. Control builds its shared attributes once (id,
 * name, width, placeholder) with E and Width. It then switches on the DoNetControl value to emit
 * an input, a select, a checkbox group, a read-only span or link, or an input with a copy button.
 * T stands apart: it swaps text for its translation when a non-empty one exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using Lanravia.Enum;

namespace Lanravia
{
    /// <summary>
    /// 界面组件共用的HTML输出方法
    /// </summary>
    internal static class UIHtml
    {
        /// <summary>
        /// 转为字符串(null为null)
        /// </summary>
        public static string ToStr(object value)
        {
            // Null stays null instead of becoming "", so a caller can tell a missing value from an
            // empty one; E turns it into "" itself.
            if (value == null)
            {
                return null;
            }
            // DateTime values take FormatTime's format instead of the invariant culture's default
            // date text.
            if (value is DateTime time)
            {
                return time.FormatTime();
            }
            // With the invariant culture, 1.5 prints as "1.5" even when the current culture uses a
            // comma as the decimal separator.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// HTML编码(文本与双引号属性通用)
        /// </summary>
        public static string E(object value)
        {
            // HtmlEncode escapes the double quote as well as <, > and &, so the same output is
            // safe inside element text and inside a double-quoted attribute; for example "<x>"
            // becomes "&lt;x&gt;". Null turns into "", so the result is never null.
            return HttpUtility.HtmlEncode(ToStr(value) ?? "");
        }

        /// <summary>
        /// 按翻译表翻译,没有译文或译文为空时保留原文
        /// </summary>
        public static string T(IDictionary<string, string> map, string text)
        {
            // Each condition must hold for a swap: a non-null map, non-null text, a key present
            // and a non-empty translation. Otherwise the text is returned unchanged, even when it
            // is null. With map {"Name": ""}, T(map, "Name") gives "Name".
            return map != null && text != null && map.TryGetValue(text, out string value) && !string.IsNullOrEmpty(value) ? value : text;
        }

        /// <summary>
        /// 宽度样式
        /// </summary>
        public static string Width(int width)
        {
            // Zero or a negative width gives "", leaving the width to CSS; 120 gives "
            // style="width:120px"". The leading space lets the result follow another attribute
            // directly.
            return width > 0 ? " style=\"width:" + width + "px\"" : "";
        }

        /// <summary>
        /// 输出一个控件
        /// </summary>
        /// <param name="control">控件类型</param>
        /// <param name="name">字段名(也是id)</param>
        /// <param name="value">当前值</param>
        /// <param name="param">选项(值=>显示文字)</param>
        /// <param name="placeholder">提示文字</param>
        /// <param name="emptyText">下拉框第一个空选项的文字</param>
        /// <param name="copyText">复制按钮文字</param>
        /// <param name="width">宽度,0为默认</param>
        /// <param name="withId">是否输出id</param>
        public static string Control(DoNetControl control, string name, string value, IDictionary<string, string> param, string placeholder, string emptyText, string copyText, int width, bool withId)
        {
            // Normalising null to "" keeps StartsWith and Split below from throwing.
            value = value ?? "";
            // With withId false only name is written; name is always present.
            string id = withId ? " id=\"" + E(name) + "\"" : "";
            string attr = id + " name=\"" + E(name) + "\"" + Width(width);
            // The placeholder is left out when empty. Only the password, date, icon and default
            // text inputs append it.
            string ph = string.IsNullOrEmpty(placeholder) ? "" : " placeholder=\"" + E(placeholder) + "\"";
            StringBuilder html = new StringBuilder();
            switch (control)
            {
                case DoNetControl.密码框:
                    // new-password asks the browser not to autofill a saved password. The current
                    // value is still written, encoded, into the value attribute.
                    html.Append("<input type=\"password\" class=\"lr-input\" autocomplete=\"new-password\"" + attr + ph + " value=\"" + E(value) + "\" />");
                    break;
                case DoNetControl.只读显示:
                    if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        html.Append(LinkHelper.GetLink(value, value, "_blank"));
                    }
                    else
                    {
                        html.Append("<span class=\"lr-readonly\">" + E(value) + "</span>");
                    }
                    break;
                case DoNetControl.DropDownList:
                    // The first option always has the value "" and the text emptyText, with null
                    // emptyText shown as "". When no key matches the value, no option is marked
                    // selected and the browser shows this empty option.
                    html.Append("<select class=\"lr-select\"" + attr + "><option value=\"\">" + E(emptyText) + "</option>");
                    // A null param yields a select that holds only the empty option.
                    foreach (var item in param ?? new Dictionary<string, string>())
                    {
                        // The match is an exact, case-sensitive string comparison of key and
                        // value.
                        html.Append("<option value=\"" + E(item.Key) + "\"" + (item.Key == value ? " selected=\"selected\"" : "") + ">" + E(item.Value) + "</option>");
                    }
                    html.Append("</select>");
                    break;
                case DoNetControl.checkbox:
                    // The value is a comma list; "a, b" trims to ["a","b"], checking the boxes
                    // with keys a and b. An empty value gives [""], so no box is checked unless
                    // one of the keys is "".
                    var checkedList = value.Split(',').Select(x => x.Trim()).ToList();
                    // The wrapper gets only the id, without name or width. Each checkbox carries
                    // the name itself, so the form posts one value per checked box.
                    html.Append("<span class=\"lr-checks\"" + id + ">");
                    foreach (var item in param ?? new Dictionary<string, string>())
                    {
                        html.Append("<label class=\"lr-check\"><input type=\"checkbox\" name=\"" + E(name) + "\" value=\"" + E(item.Key) + "\"" + (checkedList.Contains(item.Key) ? " checked=\"checked\"" : "") + " /> " + E(item.Value) + "</label>");
                    }
                    html.Append("</span>");
                    break;
                case DoNetControl.IsInputCopy:
                    html.Append("<input type=\"text\" class=\"lr-input lr-copy-input\" readonly=\"readonly\"" + attr + " value=\"" + E(value) + "\" />");
                    // data-for holds the same encoded field name as the read-only input, which is
                    // how the button is paired with it.
                    html.Append(" <button type=\"button\" class=\"lr-btn lr-copy\" data-for=\"" + E(name) + "\">" + E(copyText) + "</button>");
                    break;
                case DoNetControl.Calendar:
                    // Browsers show a date input empty unless its value is in yyyy-MM-dd form; the
                    // value is written as given, without reformatting.
                    html.Append("<input type=\"date\" class=\"lr-input\"" + attr + ph + " value=\"" + E(value) + "\" />");
                    break;
                case DoNetControl.IsIcon:
                    html.Append("<input type=\"text\" class=\"lr-input lr-icon-input\"" + attr + ph + " value=\"" + E(value) + "\" />");
                    break;
                default:
                    // Any other DoNetControl value falls back to a plain text input.
                    html.Append("<input type=\"text\" class=\"lr-input\"" + attr + ph + " value=\"" + E(value) + "\" />");
                    break;
            }
            return html.ToString();
        }
    }
}
