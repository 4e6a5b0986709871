/*
 * Implements the administrator binder that OAuthBinderBase.Bind drives. Login finds the existing
 * binding for the platform account, loads its admin, checks it with AdminHelper.CheckLogin, and
 * refreshes the stored OpenID and UnionID when they differ. Binding links the platform account to
 * the admin already signed in. Each method returns a failed result with its own code, 1000 or
 * 2000, so Bind can move on from login to binding.
 */
using Lanravia.BLL;
using Lanravia.Models;

using Come.CollectiveOAuth.Models;

namespace Lanravia
{
    /// <summary>
    /// 绑定管理员第三方平台登录
    /// </summary>
    public class PermissionsAdminOAuthBinder : OAuthBinderBase
    {
        /// <summary>
        /// 中文名称,用于显示
        /// </summary>
        public override string Name { get { return "管理员绑定"; } }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="authUser"></param>
        /// <returns></returns>
        public override ResultModel Login(string thirdpartyType, AuthUser authUser)
        {
            if (authUser != null && authUser.token != null)
            {
                // The lookup passes the platform plus both token ids; how they are matched is up
                // to the manager.
                var permissionsAdminOAuth = PermissionsAdminOAuthManager.GetModelbyType(thirdpartyType, authUser.token.openId, authUser.token.unionId);
                if (permissionsAdminOAuth != null)
                {
                    var permissionsAdmin = PermissionsAdminManager.GetModelbyId(permissionsAdminOAuth.UserID);
                    if (permissionsAdmin != null)
                    {
                        // Once an admin is found, the CheckLogin result is returned as is, whether
                        // it succeeded or failed. Only a missing binding or a missing admin
                        // reaches the generic code 1000.
                        var result = AdminHelper.CheckLogin(permissionsAdmin, thirdpartyType);
                        if (result.success)
                        {
                            // Null token ids are stored as "", the column default. For example, a
                            // stored UnionID of "" and a null unionId compare equal, so no update
                            // is written.
                            if (permissionsAdminOAuth.OpenID != (authUser.token.openId ?? "") || permissionsAdminOAuth.UnionID != (authUser.token.unionId ?? ""))
                            {
                                permissionsAdminOAuth.OpenID = authUser.token.openId ?? "";
                                permissionsAdminOAuth.UnionID = authUser.token.unionId ?? "";
                                DAL.PermissionsAdminOAuthServices.Update(permissionsAdminOAuth);
                            }
                        }
                        return result;
                    }
                }
            }

            return new ResultModel("OAuthBinder", 0, false).Set(false, 1000, "登录失败");
        }

        /// <summary>
        /// 绑定
        ///<para>如果是登录后再授权绑定第三方平台,该绑定方法要注意必须先判断当前登录状态</para>
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="authUser"></param>
        /// <returns></returns>
        public override ResultModel Binding(string thirdpartyType, AuthUser authUser)
        {
            if (authUser != null && authUser.token != null)
            {
                // The parameterless CheckLogin checks the current session rather than a specific
                // admin.
                var result = AdminHelper.CheckLogin();
                if (result.success)
                {
                    var p = result.content as PermissionsAdmin;
                    // Both the admin and its role must have Status set. A disabled account or role
                    // falls through to the code 2000 message.
                    if (p != null && p.Status && p.PermissionsRole != null && p.PermissionsRole.Status)
                    {
                        //都已登录了，那么直接绑定
                        return PermissionsAdminOAuthManager.Insert(new PermissionsAdminOAuth()
                        {
                            UserID = p.ID,
                            ThirdPartyType = thirdpartyType,
                            OpenID = authUser.token.openId ?? "",
                            UnionID = authUser.token.unionId ?? "",
                        });
                    }
                }
            }
            return new ResultModel("OAuthBinder", 0, false).Set(false, 2000, "管理员绑定必须先登录管理员账号才可以再授权绑定!");
        }
    }
}
