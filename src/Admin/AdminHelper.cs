/*
 * Decides whether an admin may log in or act. CheckLogin() takes the principal that Global.asax
 * built from the login cookie for this request, and the private Check then rejects a missing
 * admin, a disabled admin, or a missing or disabled role. CheckLogin(admin, loginType) runs the
 * same Check and, only on success, writes the cookie and sets the principal so the current request
 * already sees the login. CheckMenus adds the per-menu test on top. Every method answers with a
 * ResultModel tagged with Command, and its code tells the failures apart: 1000 not logged in, 1001
 * no admin, 1002 admin disabled, 1004 role missing or disabled, 1003 menu not granted.
 */
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using Lanravia.Models;

namespace Lanravia
{
    /// <summary>
    /// 管理员登录与权限
    /// </summary>
    public static class AdminHelper
    {
        public const string Command = "AdminHelper";

        /// <summary>
        /// 当前登录的管理员(每个请求由登录Cookie重新读取),检查管理员与角色状态;成功时content为PermissionsAdmin
        /// </summary>
        public static ResultModel CheckLogin()
        {
            var identity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            if (identity == null || identity.UserModel == null)
            {
                return new ResultModel(Command).Set(false, 1000, "请先登录！");
            }
            return Check(identity.UserModel);
        }

        /// <summary>
        /// 以指定管理员登录(写入登录Cookie)
        /// </summary>
        /// <param name="admin">管理员</param>
        /// <param name="loginType">登录方式</param>
        public static ResultModel CheckLogin(PermissionsAdmin admin, string loginType)
        {
            var result = Check(admin);
            if (result.success)
            {
                // The ticket name is the admin ID as text, which
                // Application_PostAuthenticateRequest parses back with long.TryParse; false makes
                // it a session cookie rather than a persistent one.
                FormsAuthentication.SetAuthCookie(admin.ID.ToString(), false);
                SetPrincipal(admin, loginType);
            }
            return result;
        }

        /// <summary>
        /// 菜单权限:启用的管理员、启用的角色,且角色的菜单包含该名称;名称为空时只需已登录
        /// </summary>
        public static ResultModel CheckMenus(PermissionsAdmin admin, string name)
        {
            var result = new ResultModel(Command);
            if (admin == null)
            {
                return result.Set(false, 1000, "请先登录！");
            }
            // With no menu name, only a non-null admin is required and status is not checked on
            // this path.
            if (string.IsNullOrEmpty(name))
            {
                return result.Set(true, 0, "", admin);
            }
            // Status is checked again here because CheckMenus can be called without CheckLogin.
            // Menus is split on commas with no trimming, so the match is exact: with Menus
            // "Admin,Log" the name "Log" passes and "Lo" fails, and with "Admin, Log" the item is
            // " Log", so "Log" fails.
            if (!admin.Status || admin.PermissionsRole == null || !admin.PermissionsRole.Status
                || !(admin.PermissionsRole.Menus ?? "").Split(',').Contains(name))
            {
                return result.Set(false, 1003, "没有权限执行该操作！");
            }
            return result.Set(true, 0, "", admin);
        }

        /// <summary>
        /// 把当前请求的用户设为该管理员
        /// </summary>
        public static void SetPrincipal(PermissionsAdmin admin, string authenticationType)
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.User = new AuthorizeIdentity<PermissionsAdmin>(admin, new GenericIdentity(admin.ID.ToString(), authenticationType ?? ""));
            }
        }

        private static ResultModel Check(PermissionsAdmin admin)
        {
            var result = new ResultModel(Command);
            if (admin == null)
            {
                return result.Set(false, 1001, "管理员不存在！");
            }
            if (!admin.Status)
            {
                return result.Set(false, 1002, "该管理员已被停用！");
            }
            if (admin.PermissionsRole == null || !admin.PermissionsRole.Status)
            {
                return result.Set(false, 1004, "该管理员所在角色已被停用！");
            }
            return result.Set(true, 0, "登录成功！", admin);
        }
    }
}
