/*
 * Carries the logged-in model through HttpContext.User: AuthorizeIdentity wraps a model together
 * with its identity, and GetPrincipal reads it back for the same T.
 */
using System.Security.Principal;
using System.Web;

namespace Lanravia
{
    /// <summary>
    /// 已登录的用户,UserModel为登录的用户信息
    /// </summary>
    public class AuthorizeIdentity<T> : IPrincipal where T : class
    {
        public AuthorizeIdentity(T userModel, IIdentity identity)
        {
            UserModel = userModel;
            Identity = identity;
        }

        /// <summary>
        /// 登录的用户信息
        /// </summary>
        public T UserModel { get; }

        public IIdentity Identity { get; }

        public bool IsInRole(string role)
        {
            // Roles are not used here; menu rights are checked by AdminHelper.CheckMenus instead.
            return false;
        }
    }

    /// <summary>
    /// 获取当前登录用户
    /// </summary>
    public static class AuthorizeIHelper
    {
        public static AuthorizeIdentity<T> GetPrincipal<T>() where T : class
        {
            // Null when there is no request, or when User is any other principal type or an
            // AuthorizeIdentity of another T.
            return HttpContext.Current?.User as AuthorizeIdentity<T>;
        }
    }
}
