/*
 * Registers LinkedIn as one OAuth provider. UpdateFormValidator adds a required Scope field after
 * base.UpdateFormValidator and before base.UpdateFormValidatorCommon. GetRequest turns a saved
 * ThirtPartyOAuthConfig and a callback URL into a LinkedInAuthRequest.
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
    /// LinkedIn领英
    /// </summary>
    public class LINKEDIN : CollectiveOAuthFactory
    {

        /// <summary>
        /// Appends the class name to the base key, giving base.Key + "LINKEDIN", so each provider
        /// subclass gets a distinct key.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "LinkedIn领英";

        public override string Url => "https://learn.microsoft.com/zh-cn/linkedin/shared/authentication/authorization-code-flow?context=linkedin%2Fcontext&tabs=HTTPS1";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // The default is stored already percent-encoded: "%20" is an encoded space, so it
            // lists three scopes. With a minimum length of 1, a blank scope does not pass.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("liteprofile%20emailaddress%20w_member_social")
                  .SetOnShow("请输入Scope,例如:liteprofile%20emailaddress%20w_member_social", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Every config field is copied, whether LinkedIn reads it or not. redirectUri comes
            // from callbackUrl, not from the config, and each call gets its own new
            // DefaultAuthStateCache.
            return new LinkedInAuthRequest(new ClientConfig()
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
