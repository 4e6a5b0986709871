/*
 * Registers OSChina as an OAuth provider. Its form adds one required Scope field between
 * base.UpdateFormValidator and base.UpdateFormValidatorCommon. GetRequest builds an
 * OschinaAuthRequest from a stored ThirtPartyOAuthConfig and a callback URL.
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
    /// OSChina开源中国
    /// </summary>
    public class OSCHINA : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key with "OSCHINA" appended, so renaming the class alters the stored
        /// key.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "OSChina开源中国";

        public override string Url => "https://www.oschina.net/openapi/docs/oauth2_authorize";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope is prefilled with the single value "snsapi_login". Its 1 to 100 length bounds
            // reject a blank entry.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("snsapi_login")
                  .SetOnShow("请输入Scope,例如:snsapi_login", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Copies all config fields, including ones this provider may not read. redirectUri
            // comes from callbackUrl, and each call builds its own DefaultAuthStateCache.
            return new OschinaAuthRequest(new ClientConfig()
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
