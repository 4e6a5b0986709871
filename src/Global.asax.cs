/*
 * Starts the site and turns the login cookie into the request's admin. Application_Start registers
 * routes for API and page controllers, both prefixed by a numeric site ID, and prepares the
 * database. Application_PostAuthenticateRequest runs on every request: it decrypts the forms
 * ticket, loads the admin by the ID inside it and installs that admin with
 * AdminHelper.SetPrincipal, where CheckLogin later reads it.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using Lanravia.BLL;
using Lanravia.MySystemData;

namespace Lanravia
{
    /// <summary>
    /// 站点启动:路由、接口、数据表,以及按登录Cookie生成每个请求的管理员身份
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config =>
            {
                // webId must be digits, so api/3/Log/List matches and api/x/Log/List does not.
                config.Routes.MapHttpRoute("ManagerApi", "api/{webId}/{controller}/{action}", null, new { webId = @"\d+" });
                // Without the XML formatter, ResultModel and other results are returned as JSON.
                config.Formatters.Remove(config.Formatters.XmlFormatter);
            });
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new RazorViewEngine());
            // Attribute routes are registered before the conventional route, so they are tried
            // first.
            RouteTable.Routes.MapMvcAttributeRoutes();
            RouteTable.Routes.MapRoute("Manager", "{webId}/{controller}/{action}", null, new { webId = @"\d+" });
            MySystemDataSchema.EnsureDatabase();
        }

        /// <summary>
        /// 登录Cookie(票据名为管理员ID)转为当前请求的管理员身份;
        /// Web.config 的 authentication 为 None,票据在这里解密(Mono 的 FormsAuthenticationModule 处理有效票据时进程崩溃)
        /// </summary>
        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            var cookie = Request.Cookies[FormsAuthentication.FormsCookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                return;
            }
            FormsAuthenticationTicket ticket = null;
            try
            {
                // Decrypt throws on a garbled or tampered value, and the catch below leaves ticket
                // null.
                ticket = FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception)
            {
                // 无效的登录Cookie当作未登录
            }
            if (ticket != null && !ticket.Expired && long.TryParse(ticket.Name, out long adminId))
            {
                // The admin is reloaded on every request, so disabling an admin or a role takes
                // effect on the next request through AdminHelper.Check.
                var admin = PermissionsAdminManager.GetModelbyId(adminId);
                if (admin != null)
                {
                    AdminHelper.SetPrincipal(admin, "Forms");
                }
            }
        }
    }
}
