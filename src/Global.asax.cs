using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using Lanravia.BLL;

namespace Lanravia
{
    /// <summary>
    /// 站点启动:路由、接口,以及按登录Cookie生成每个请求的管理员身份
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config =>
            {
                config.Routes.MapHttpRoute("ManagerApi", "api/{webId}/{controller}/{action}", null, new { webId = @"\d+" });
                config.Formatters.Remove(config.Formatters.XmlFormatter);
            });
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new RazorViewEngine());
            RouteTable.Routes.MapMvcAttributeRoutes();
            RouteTable.Routes.MapRoute("Manager", "{webId}/{controller}/{action}", null, new { webId = @"\d+" });
        }

        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            var identity = Context.User?.Identity as FormsIdentity;
            if (identity != null && identity.IsAuthenticated && long.TryParse(identity.Name, out long adminId))
            {
                var admin = PermissionsAdminManager.GetModelbyId(adminId);
                if (admin != null)
                {
                    AdminHelper.SetPrincipal(admin, identity.AuthenticationType);
                }
            }
        }
    }
}
