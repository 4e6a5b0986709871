/*
 * Produces script tags and jQuery snippets as strings for inclusion in a page.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Lanravia
{
    /// <summary>
    /// 页面脚本输出
    /// </summary>
    public static class ScriptHelper
    {
        /// <summary>
        /// 后台框架页地址(只记录到变量 lanraviaMainUrl,不跳转)
        /// </summary>
        /// <param name="url">后台框架页地址</param>
        public static string GetInIframeScript(string url)
        {
            // JavaScriptStringEncode escapes quotes and backslashes so the URL cannot end the
            // string literal early.
            return "<script>var lanraviaMainUrl = \"" + HttpUtility.JavaScriptStringEncode(url ?? "") + "\";</script>\r\n";
        }

        /// <summary>
        /// 引用脚本的标签
        /// </summary>
        /// <param name="paths">脚本地址</param>
        public static string GetScriptPath(List<string> paths)
        {
            StringBuilder html = new StringBuilder();
            // A null list yields an empty string. Tags come out in list order, which is the order
            // the browser runs them.
            foreach (var path in paths ?? new List<string>())
            {
                html.Append("<script src=\"" + HttpUtility.HtmlAttributeEncode(path) + "\"></script>\r\n");
            }
            return html.ToString();
        }

        /// <summary>
        /// 页面加载完成后执行的脚本
        /// </summary>
        /// <param name="js">脚本</param>
        public static string GetJqueryScript(string js)
        {
            // js is inserted verbatim and runs inside jQuery's ready handler, so jQuery must
            // already be loaded earlier in the page.
            return "<script>$(function(){ " + js + " });</script>";
        }

        /// <summary>
        /// 绑定事件的脚本
        /// </summary>
        /// <param name="selector">选择器</param>
        /// <param name="eventName">事件</param>
        /// <param name="js">事件脚本</param>
        public static string GetBindScript(string selector, string eventName, string js)
        {
            // Only the selector and the event name are escaped; js is inserted as code. The result
            // has no script tag, so it has to be placed inside GetJqueryScript or another script
            // block to run.
            return "$(\"" + HttpUtility.JavaScriptStringEncode(selector) + "\").on(\"" + HttpUtility.JavaScriptStringEncode(eventName) + "\", function(){ " + js + " });";
        }
    }
}
