/*
 * Registers Microsoft as an OAuth provider. Its form adds a required Scope field between the two
 * base form calls. GetRequest copies a stored ThirtPartyOAuthConfig and the callback URL into a
 * MicrosoftAuthRequest.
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
    /// 微软
    /// </summary>
    public class MICROSOFT : CollectiveOAuthFactory
    {

        /// <summary>
        /// base.Key plus "MICROSOFT" forms this provider's key; renaming the class changes the key.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "微软";

        public override string Url => "https://docs.microsoft.com/zh-cn/graph/auth/";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // The default "user.read%20mail.read" holds two scopes joined by a percent-encoded
            // space. The value is kept encoded, not as a plain space. With a minimum length of 1,
            // the field cannot be left blank.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("user.read%20mail.read")
                  .SetOnShow("请输入Scope,例如:user.read%20mail.read", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Maps every config field over unchanged. The redirect URI is the callbackUrl
            // argument, and each request object gets a newly created DefaultAuthStateCache.
            return new MicrosoftAuthRequest(new ClientConfig()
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
