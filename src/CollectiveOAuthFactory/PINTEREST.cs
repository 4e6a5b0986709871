/*
 * Registers Pinterest as an OAuth provider. The form adds a required Scope field, placed after
 * base.UpdateFormValidator and before base.UpdateFormValidatorCommon. GetRequest converts a saved
 * ThirtPartyOAuthConfig and callback URL into a PinterestAuthRequest.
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
    /// Pinterest
    /// </summary>
    public class PINTEREST : CollectiveOAuthFactory
    {

        /// <summary>
        /// Yields base.Key + "PINTEREST", which is derived from the type name rather than from
        /// Name.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "Pinterest";

        public override string Url => "https://developers.pinterest.com/docs/api/overview/?";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope is prefilled with "read_public". The length bounds of 1 to 100 mean a blank
            // value fails validation.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("read_public")
                  .SetOnShow("请输入Scope,例如:read_public", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // All config fields pass through unchanged. The redirect URI is the callbackUrl
            // parameter, and a new DefaultAuthStateCache is made for each request.
            return new PinterestAuthRequest(new ClientConfig()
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
