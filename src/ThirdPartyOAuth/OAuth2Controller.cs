/*
 * Runs a third-party OAuth login in two requests under the oauth route prefix. Authorization finds
 * the provider factory and its stored config by type, then hands control to the factory along with
 * a callback URL built from the site root, the type and the optional binder name. Callback repeats
 * the same lookups, asks the factory to check the returned data, and passes the resulting AuthUser
 * to the binder whose class name matches binderName.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Lanravia.BLL;
using Lanravia.Models;
using Come.CollectiveOAuth.Models;

namespace Lanravia.ThirdPartyOAuth
{
    [RoutePrefix("oauth")]
    public class OAuth2Controller : Controller
    {
        /// <summary>
        /// 授权登录入口
        /// </summary>
        /// <param name="thirdpartyType">授权方枚举</param>
        /// <param name="binderName"></param>
        /// <returns></returns>
        [Route("{thirdpartyType}/authorization/{binderName?}")]
        public ActionResult Authorization(string thirdpartyType, string binderName)
        {
            // Provider keys are compared ignoring case, so a route value of github or GitHub finds
            // the same factory.
            var oauthFactory = ThirtPartyOAuthFactory.GetOAuthFactories().FirstOrDefault(x => x.Key.Equals(thirdpartyType, StringComparison.OrdinalIgnoreCase));
            if (oauthFactory != null)
            {
                var thirtPartyOAuthConfig = ThirtPartyOAuthConfigManager.GetModelbyType(thirdpartyType);
                if (thirtPartyOAuthConfig != null)
                {
                    // The callback URL carries binderName along, so the callback request can pick
                    // the binder that was chosen at this step.
                    return oauthFactory.Authorization(thirtPartyOAuthConfig, Common.GetRootUrl() + ThirtPartyOAuthFactory.GetCallbackUrl(thirdpartyType, binderName));
                }
            }
            return Content("参数不全");
        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="thirdpartyType">授权方枚举</param>
        /// <param name="authCallback">回调的数据</param>
        /// <param name="binderName"></param>
        /// <returns></returns>
        [Route("{thirdpartyType}/callback/{binderName?}")]
        public ActionResult Callback(string thirdpartyType, AuthCallback authCallback, string binderName)
        {
            var oauthFactory = ThirtPartyOAuthFactory.GetOAuthFactories().FirstOrDefault(x => x.Key.Equals(thirdpartyType, StringComparison.OrdinalIgnoreCase));
            if (oauthFactory != null)
            {
                var thirtPartyOAuthConfig = ThirtPartyOAuthConfigManager.GetModelbyType(thirdpartyType);
                if (thirtPartyOAuthConfig != null)
                {
                    var ret = oauthFactory.Callback(thirtPartyOAuthConfig, authCallback);
                    // A null result, a result that is not ok, or data that is not an AuthUser all
                    // fall through to the authorization-failed message.
                    if (ret != null && ret.ok())
                    {//授权成功，调用回调方法
                        var data = ret.data as AuthUser;
                        if (data != null)
                        {
                            // Binders are matched by their runtime class name, ignoring case; when
                            // binderName is absent, Equals with null is false, so no binder
                            // matches.
                            var binder = ThirtPartyOAuthFactory.GetOAuthBinders().FirstOrDefault(x => x.GetType().Name.Equals(binderName, StringComparison.OrdinalIgnoreCase));
                            if (binder == null)
                            {//绑定方法没有找到
                                // The binder name comes from the route, so it is HTML-encoded
                                // before it is written into the response.
                                return Content("绑定方法未找到:" + HttpUtility.HtmlEncode(binderName));
                            }
                            return binder.Bind(thirdpartyType, data);//调用绑定方法
                        }
                    }
                    return Content("授权失败");
                }
            }
            return Content("参数不全");
        }
        /// <summary>
        /// Answers GET requests on this fixed path with the JSON object {"error":"ok"}.
        /// </summary>
        [Route("CollectiveOAuth_ELEME/verification")]
        public ActionResult ElemeVerification()
        {
            return Json(new { error = "ok" }, JsonRequestBehavior.AllowGet);
        }
    }
}
