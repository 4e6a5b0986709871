/*
 * Common base for the provider factories. Each subclass supplies a library IAuthRequest through
 * GetRequest, and the base uses that request for both halves of the login. Authorization builds a
 * request with the caller's callback address, asks it for an authorize URL that carries a fresh
 * state, and redirects the browser there. Callback rebuilds a request from the current request's
 * address and hands the returned fields to login. Subclasses call UpdateFormValidator first for
 * the shared credential items and UpdateFormValidatorCommon last for the documentation tip.
 */
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;
using Come.CollectiveOAuth.Models;
using Come.CollectiveOAuth.Request;
using Come.CollectiveOAuth.Utils;
using Lanravia.Enum;
using Lanravia.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace Lanravia.CollectiveOAuthFactory
{
    /// <summary>
    /// CollectiveOAuth开源项目工厂类，来源： JustAuth（OAuth简单实现，支持github、gitee等第三方授权登录）
    /// 开源地址:https://github.com/pig-mesh/CollectiveOAuth
    /// </summary>
    public abstract class CollectiveOAuthFactory : IOAuthFactory
    {
        /// <summary>
        /// Subclasses append their type name to this prefix to form their own key, for example
        /// "CollectiveOAuth_GITHUB".
        /// </summary>
        public virtual string Key => "CollectiveOAuth_";
        public virtual string Name => "CollectiveOAuth";
        public virtual string Url => "";
        public abstract IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl);

        public virtual void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            formValidator.AddFormValidatorItem(x => {
                x.Creat<ThirtPartyOAuthConfig>("ClientId", t => t.ClientId, DoNetControl.文本框).SetDefaultValue("").SetOnShow("请输入ClientId/ApiKey/AppID", "请输入ClientId/ApiKey/AppID", "请输入ClientId/ApiKey/AppID").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "ClientId/ApiKey/AppID请输入100字符以内"));
            }).AddFormValidatorItem(x => {
                x.Creat<ThirtPartyOAuthConfig>("ClientSecret", t => t.ClientSecret, DoNetControl.密码框).SetDefaultValue("").SetOnShow("请输入ClientSecret/Secret Key/App Secret", "请输入ClientSecret/Secret Key/App Secret", "请输入ClientSecret/Secret Key/App Secret").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "ClientSecret/Secret Key/App Secret请输入100字符以内"));
            });
        }

        public virtual void UpdateFormValidatorCommon(UIContextBase.FormValidator formValidator)
        {
            // The base Url is empty, so nothing is added unless a subclass overrides Url with a
            // non-blank value.
            if (!string.IsNullOrWhiteSpace(Url))
            {
                formValidator.AddFormValidatorItem(x => {
                    x.Creat("参考文档", "Tips", DoNetControl.只读显示).SetDefaultValue(Url);
                });
            }
        }

        public virtual ActionResult Authorization(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // A new state is created for each authorization. The request built here is not kept,
            // so Callback builds its own request from the same config.
            var authorize = GetRequest(oAuthConfig, callbackUrl).authorize(AuthStateUtils.createState());
            Console.WriteLine(authorize);
            return new RedirectResult(authorize);
        }

        /// <summary>
        /// Copies only the code, state and token fields of the callback into a new object before
        /// calling login. The redirect address is this callback's own address, the one that the
        /// authorize step gave the provider, as the token request must repeat it.
        /// </summary>
        public virtual AuthResponse Callback(ThirtPartyOAuthConfig oAuthConfig, AuthCallback authCallback)
        {
            // The path is read through Unvalidated so that ASP.NET request validation is not
            // applied when reading it. Joined with the root URL, it forms the redirect address.
            return GetRequest(oAuthConfig, Common.GetRootUrl() + HttpContext.Current.Request.Unvalidated.Path).login(new AuthCallback
            {
                code = authCallback.code,
                authorization_code = authCallback.authorization_code,
                auth_code = authCallback.auth_code,
                state = authCallback.state,
                oauthToken = authCallback.oauthToken,
                oauthVerifier = authCallback.oauthVerifier
            });
        }

    }
}
