/*
 * Registers WeChat Work QR-code login as an OAuth provider. Its form adds only a required AgentId
 * field between the two base form calls. GetRequest builds a WeChatEnterpriseScanAuthRequest from
 * a stored ThirtPartyOAuthConfig and a callback URL.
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
    /// 企业微信扫码
    /// </summary>
    public class WECHAT_ENTERPRISE_SCAN : CollectiveOAuthFactory
    {

        /// <summary>
        /// Produces base.Key + "WECHAT_ENTERPRISE_SCAN", so it does not collide with the
        /// silent-authorization provider.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "企业微信扫码";

        public override string Url => "https://developer.work.weixin.qq.com/document/path/98171#2-%E6%9E%84%E9%80%A0%E4%BC%81%E4%B8%9A%E5%BE%AE%E4%BF%A1%E7%99%BB%E5%BD%95%E9%93%BE%E6%8E%A5";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // AgentId starts empty but needs 1 to 100 characters, so it must be supplied. No Scope
            // field is added for this provider.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.AgentId), m => m.AgentId)
                  .SetDefaultValue("")
                  .SetOnShow("请输入AgentId", "请输入AgentId", "请输入AgentId")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "AgentId请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // scope is still copied from the config even though this form does not ask for it.
            // redirectUri comes from callbackUrl, and each call creates a new
            // DefaultAuthStateCache.
            return new WeChatEnterpriseScanAuthRequest(new ClientConfig()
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
