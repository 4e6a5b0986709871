/*
 * Filters that guard admin actions. The Web API filter and the MVC page filter both call
 * AdminValidate.Check, which chains AdminHelper.CheckLogin and, if that succeeds,
 * AdminHelper.CheckMenus with the admin it returned as content. On failure the API filter answers
 * with the failed ResultModel and the page filter with a tips page showing its message; on success
 * both let the action run.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using Lanravia.Enum;
using Lanravia.Models;

namespace Lanravia
{
    /// <summary>
    /// 接口的管理员登录与菜单权限验证,未通过时返回失败的ResultModel
    /// </summary>
    public class ApiAdminValidateAttribute : System.Web.Http.Filters.ActionFilterAttribute
    {
        /// <param name="name">菜单名称,为空只验证登录</param>
        /// <param name="allowAnonymous">是否允许未登录访问</param>
        public ApiAdminValidateAttribute(string name, bool allowAnonymous)
        {
            Name = name;
            AllowAnonymous = allowAnonymous;
        }

        public string Name { get; }

        public bool AllowAnonymous { get; }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // An anonymous action skips both the login check and the menu check, whatever Name is.
            if (AllowAnonymous)
            {
                return;
            }
            var result = AdminValidate.Check(Name);
            if (!result.success)
            {
                // Setting Response stops the action from running, but the status stays 200 OK, so
                // callers must read success and code in the JSON body rather than the HTTP status.
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.OK, result);
            }
        }
    }

    /// <summary>
    /// 页面的管理员登录与菜单权限验证,未通过时显示提示页
    /// </summary>
    public class PageAdminValidateAttribute : System.Web.Mvc.ActionFilterAttribute
    {
        /// <param name="name">菜单名称,为空只验证登录</param>
        public PageAdminValidateAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override void OnActionExecuting(System.Web.Mvc.ActionExecutingContext filterContext)
        {
            var result = AdminValidate.Check(Name);
            if (!result.success)
            {
                // The empty url gives no back link and no timed redirect, so the page only shows
                // the message, such as 请先登录！.
                filterContext.Result = PrintHelper.PrintTips("提示", PrintHelper.PrintFastTipsBody(PrintTipsType.提示弹窗, "没有权限", result.showMessage, ""), "");
            }
        }
    }

    internal static class AdminValidate
    {
        /// <summary>
        /// 已登录(启用的管理员和角色),并拥有该菜单权限
        /// </summary>
        public static ResultModel Check(string name)
        {
            var result = AdminHelper.CheckLogin();
            return result.success ? AdminHelper.CheckMenus(result.content as PermissionsAdmin, name) : result;
        }
    }

    /// <summary>
    /// 后台接口控制器基类
    /// </summary>
    public abstract class MyApiController : System.Web.Http.ApiController
    {
    }

    /// <summary>
    /// 后台页面控制器基类
    /// </summary>
    public abstract class ManagerDefaultController : System.Web.Mvc.Controller
    {
    }
}
