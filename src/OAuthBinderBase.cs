using Lanravia.BLL;
using Lanravia.Models;
using Lanravia.Enum;

using Come.CollectiveOAuth.Models;
using System.Linq;
using System.Web.Mvc;

namespace Lanravia
{
    /// <summary>
    /// 第三方平台登录、绑定登录
    /// </summary>
    public abstract class OAuthBinderBase
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="authUser"></param>
        /// <returns></returns>
        public abstract ResultModel Login(string thirdpartyType, AuthUser authUser);

        /// <summary>
        /// 绑定
        ///<para>如果是登录后再授权绑定第三方平台,该绑定方法要注意必须先判断当前登录状态</para>
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="authUser"></param>
        /// <returns></returns>
        public abstract ResultModel Binding(string thirdpartyType, AuthUser authUser);

        /// <summary>
        /// 中文名称,用于显示
        /// </summary>
        public virtual string Name { get { return "当前方法的名称"; } }

        /// <summary>
        /// 绑定登录
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <returns></returns>
        public virtual ActionResult Bind(string thirdpartyType, AuthUser authUser)
        {
            // The configuration is looked up by the runtime type name of the concrete binder, so
            // renaming a subclass detaches it from its stored settings.
            var thirtPartyOAuthBinderConfig = ThirtPartyOAuthBinderConfigManager.GetModelbyCache(GetType().Name);
            if (thirtPartyOAuthBinderConfig == null)
            {
                return new ContentResult() { Content = "未找到该绑定方法的配置" };
            }
            // A platform is accepted if it appears in either list, or if the bind list is empty
            // (留空表示全部); any other platform gets a plain message and no login or binding is tried.
            var bindAll = string.IsNullOrEmpty(thirtPartyOAuthBinderConfig.OAuthBindTypes);
            if (!bindAll && !thirtPartyOAuthBinderConfig.OAuthBindTypes.Split(',').Contains(thirdpartyType)
            && !thirtPartyOAuthBinderConfig.OAuthLoginTypes.Split(',').Contains(thirdpartyType))
            {
                return new ContentResult() { Content = "已停用该第三方平台" };
            }
            var loginResultModel = new ResultModel("OAuthBinder", 0, false);
            // Login is tried before binding, so a platform in both lists binds only when login
            // fails, for example when no admin is linked yet.
            if (thirtPartyOAuthBinderConfig.OAuthLoginTypes.Split(',').Contains(thirdpartyType))
            {
                loginResultModel = this.Login(thirdpartyType, authUser);
                if (loginResultModel.success)
                {
                    //可以跳转到指定页
                    return new RedirectResult(thirtPartyOAuthBinderConfig.LoginRedirectUrl);
                }
            }
            if (bindAll || thirtPartyOAuthBinderConfig.OAuthBindTypes.Split(',').Contains(thirdpartyType))
            {
                loginResultModel = this.Binding(thirdpartyType, authUser);
                if (loginResultModel.success)
                {
                    //可以跳转到指定页
                    return new RedirectResult(thirtPartyOAuthBinderConfig.BindRedirectUrl);
                }
            }
            // Reached when neither attempt succeeds; the message shown is from the last attempt
            // made, which is binding if the platform is in the bind list.
            var fasttips = PrintHelper.PrintFastTipsBody(PrintTipsType.提示弹窗, "授权失败", loginResultModel.showMessage, thirtPartyOAuthBinderConfig.LoginRedirectUrl);
            return PrintHelper.PrintTips("提示", fasttips, thirtPartyOAuthBinderConfig.LoginRedirectUrl);
        }
    }
}
