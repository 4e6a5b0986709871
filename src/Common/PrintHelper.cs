/*
 * Builds a minimal HTML tips page: PrintFastTipsBody makes the message block, and PrintTips places
 * it into a full page that can redirect after three seconds.
 */
using System.Web;
using System.Web.Mvc;
using Lanravia.Enum;

namespace Lanravia.Enum
{
    /// <summary>
    /// 提示类型
    /// </summary>
    public enum PrintTipsType
    {
        提示弹窗 = 0,
    }
}

namespace Lanravia
{
    /// <summary>
    /// 提示页面
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// 提示内容
        /// </summary>
        public static string PrintFastTipsBody(PrintTipsType type, string title, string message, string url)
        {
            var link = string.IsNullOrEmpty(url) ? "" : $"<p><a href=\"{HttpUtility.HtmlAttributeEncode(url)}\">返回</a></p>";
            // The enum is written by name into the class, giving tips-提示弹窗; title and message are
            // HTML-encoded here.
            return $"<div class=\"tips tips-{type}\"><h3>{HttpUtility.HtmlEncode(title)}</h3><p>{HttpUtility.HtmlEncode(message)}</p>{link}</div>";
        }

        /// <summary>
        /// 提示页面:显示内容,3秒后跳转到指定地址
        /// </summary>
        public static ActionResult PrintTips(string title, string body, string url)
        {
            // With an empty url no refresh tag is written and the page stays put; otherwise, for a
            // url such as /1/Home/Index, content becomes 3;url=/1/Home/Index.
            var refresh = string.IsNullOrEmpty(url) ? "" : $"<meta http-equiv=\"refresh\" content=\"3;url={HttpUtility.HtmlAttributeEncode(url)}\" />";
            // body is inserted as given, since it is expected to be HTML such as PrintFastTipsBody
            // output; only the title is encoded here.
            return new ContentResult
            {
                ContentType = "text/html",
                ContentEncoding = System.Text.Encoding.UTF8,
                Content = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\" />{refresh}<title>{HttpUtility.HtmlEncode(title)}</title></head><body>{body}</body></html>"
            };
        }
    }
}
