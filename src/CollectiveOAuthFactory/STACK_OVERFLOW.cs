/*
 * Registers Stack Overflow as an OAuth provider. Its form adds a required Scope and a required
 * Stack Overflow Key between the two base form calls. GetRequest packs a stored
 * ThirtPartyOAuthConfig, including that key, and the callback URL into a StackOverflowAuthRequest.
 */
using Lanravia.Enum;
using Lanravia.Models;
using static Lanravia.UIContextBase;
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;
using Come.CollectiveOAuth.Request;
using System.Collections.Generic;

namespace Lanravia.CollectiveOAuthFactory
{
    /// <summary>
    /// Stack Overflow
    /// </summary>
    public class STACK_OVERFLOW : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key + "STACK_OVERFLOW", including the underscore from the class name.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "Stack Overflow";

        public override string Url => "https://api.stackexchange.com/docs/authentication";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope defaults to "read_inbox" with 1 to 100 characters. The second item is named by
            // the literal "Stack Overflow Key", not by nameof, so its field name differs from the
            // StackOverflowKey property. Its default is empty but its minimum is 1, so it must be
            // filled in, up to 500 characters.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("read_inbox")
                  .SetOnShow("请输入Scope,例如:read_inbox", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")))

                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>("Stack Overflow Key", m => m.StackOverflowKey)
                  .SetDefaultValue("")
                  .SetOnShow("请输入Stack Overflow Key", "请输入Stack Overflow Key", "请输入Stack Overflow Key")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "500", "Stack Overflow Key请输入500字符以内")));

            // Added last, after both provider fields.
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // stackOverflowKey is filled from the form value above, and the rest of the config is
            // copied as-is. redirectUri is callbackUrl, with a new DefaultAuthStateCache for each
            // call.
            return new StackOverflowAuthRequest(new ClientConfig()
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
