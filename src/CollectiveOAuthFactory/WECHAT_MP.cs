/*
 * Registers the WeChat official account as an OAuth provider. Its form adds a required Scope field
 * after base.UpdateFormValidator and before base.UpdateFormValidatorCommon. GetRequest maps a
 * stored ThirtPartyOAuthConfig and a callback URL into a WeChatMpAuthRequest.
 */
using Lanravia.Enum;
using Lanravia.Models;
using static Lanravia.UIContextBase;
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;
using Come.CollectiveOAuth.Request;

namespace Lanravia.CollectiveOAuthFactory
{
    /// <summary>
    /// 微信公众号
    /// </summary>
    public class WECHAT_MP : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key + "WECHAT_MP", taken from the type name.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "微信公众号";

        public override string Url => "https://developers.weixin.qq.com/doc/offiaccount/OA_Web_Apps/Wechat_webpage_authorization.html";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope is prefilled with "snsapi_userinfo", the same default as the WeChat Work
            // silent provider. It needs 1 to 100 characters, so a blank value fails.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("snsapi_userinfo")
                  .SetOnShow("请输入Scope,例如:snsapi_userinfo", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Copies every config field unchanged. The redirect URI is callbackUrl rather than a
            // stored value, and a new DefaultAuthStateCache is built on each call.
            return new WeChatMpAuthRequest(new ClientConfig()
            {
                clientId = oAuthConfig.ClientId,
                clientSecret = oAuthConfig.ClientSecret,
                alipayPublicKey = oAuthConfig.AlipayPublicKey,
                scope = oAuthConfig.Scope,
                stackOverflowKey = oAuthConfig.StackOverflowKey,
                unionId = oAuthConfig.UnionId,
                agentId = oAuthConfig.AgentId,
                redirectUri = callbackUrl
            }, new DefaultAuthStateCache());
        }
    }
}
