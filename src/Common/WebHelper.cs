/*
 * Request helpers for the client address and the site's root URL, plus JSON serialization with the
 * default Newtonsoft settings.
 */
using System;
using System.Web;
using Newtonsoft.Json;

namespace Lanravia
{
    /// <summary>
    /// 访问者IP
    /// </summary>
    public static class IPUrlHelper
    {
        public static string GetIP()
        {
            // This is the connecting peer's address, and it is "" outside a request.
            return HttpContext.Current?.Request.UserHostAddress ?? "";
        }
    }

    /// <summary>
    /// 站点公共方法
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 当前请求的根地址(协议、主机、端口),如 http://127.0.0.1:8080
        /// </summary>
        public static string GetRootUrl()
        {
            // Path and query are cut off, and a default port is omitted by GetLeftPart.
            return HttpContext.Current?.Request.Url.GetLeftPart(UriPartial.Authority) ?? "";
        }
    }

    /// <summary>
    /// JSON
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJsonString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
