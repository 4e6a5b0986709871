/*
 * Builds small HTML fragments as strings, HTML-encoding every attribute value and inner text it
 * writes.
 */
using System.Web;

namespace Lanravia
{
    /// <summary>
    /// 图标
    /// </summary>
    public class IconHelper : IHtmlString
    {
        /// <summary>id</summary>
        public string Id { get; private set; }
        /// <summary>css类名</summary>
        public string CssClass { get; private set; }
        /// <summary>图标内文字</summary>
        public string Text { get; private set; }

        /// <summary>
        /// 创建图标
        /// </summary>
        /// <param name="id">id,可空</param>
        /// <param name="cssClass">css类名</param>
        /// <param name="text">图标内文字,可空</param>
        public static IconHelper Builder(string id, string cssClass, string text)
        {
            // Nulls become empty strings here so that ToString can test Id.Length and call Trim
            // without null checks.
            return new IconHelper { Id = id ?? "", CssClass = cssClass ?? "", Text = text ?? "" };
        }

        /// <summary>
        /// &lt;i class="..."&gt;&lt;/i&gt;
        /// </summary>
        public override string ToString()
        {
            // The id attribute is left out entirely when Id is empty. The class value is trimmed
            // before encoding, so " icon-a " becomes class="icon-a".
            return "<i" + (Id.Length > 0 ? " id=\"" + HttpUtility.HtmlEncode(Id) + "\"" : "") + " class=\"" + HttpUtility.HtmlEncode(CssClass.Trim()) + "\">" + HttpUtility.HtmlEncode(Text) + "</i>";
        }

        /// <summary>
        /// Implementing IHtmlString lets ASP.NET views write this markup without encoding it a
        /// second time.
        /// </summary>
        public string ToHtmlString()
        {
            return ToString();
        }
    }

    /// <summary>
    /// 链接
    /// </summary>
    public static class LinkHelper
    {
        /// <summary>
        /// &lt;a href="url" target="target"&gt;text&lt;/a&gt;
        /// </summary>
        public static string GetLink(string text, string url, string target)
        {
            // A null or empty target drops the target attribute instead of writing target="", and
            // a null text or url renders as empty.
            return "<a href=\"" + HttpUtility.HtmlEncode(url ?? "") + "\"" + (string.IsNullOrEmpty(target) ? "" : " target=\"" + HttpUtility.HtmlEncode(target) + "\"") + ">" + HttpUtility.HtmlEncode(text ?? "") + "</a>";
        }
    }
}
