/*
 * Registers WeChat Work silent authorization as an OAuth provider. Its form adds a required
 * AgentId and then a required Scope between base.UpdateFormValidator and
 * base.UpdateFormValidatorCommon. GetRequest builds a WeChatEnterpriseAuthRequest from a stored
 * ThirtPartyOAuthConfig and a callback URL.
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
    /// 企业微信静默授权
    /// </summary>
    public class WECHAT_ENTERPRISE : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key + "WECHAT_ENTERPRISE", distinct from the scan variant's key only
        /// through the class name.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "企业微信静默授权";

        public override string Url => "https://developer.work.weixin.qq.com/document/path/91022";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // AgentId has an empty default but a minimum of 1, so it must be entered before
            // saving. It is added before Scope, and Scope defaults to "snsapi_userinfo" with 1 to
            // 100 characters.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.AgentId), m => m.AgentId)
                  .SetDefaultValue("")
                  .SetOnShow("请输入AgentId", "请输入AgentId", "请输入AgentId")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "AgentId请输入100字符以内")))
                  
                   .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("snsapi_userinfo")
                  .SetOnShow("请输入Scope,例如:snsapi_userinfo", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            // Called only after both provider fields are in place.
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // agentId and scope come from the form fields above, and every other config field is
            // copied too. redirectUri is callbackUrl, with a fresh DefaultAuthStateCache per call.
            return new WeChatEnterpriseAuthRequest(new ClientConfig()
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
