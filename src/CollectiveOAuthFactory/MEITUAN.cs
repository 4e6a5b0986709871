/*
 * Registers Meituan as an OAuth provider. The settings form gets an optional Scope field between
 * base.UpdateFormValidator and base.UpdateFormValidatorCommon. GetRequest maps a stored
 * ThirtPartyOAuthConfig and a callback URL into a MeituanAuthRequest.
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
    /// 美团
    /// </summary>
    public class MEITUAN : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key followed by the class name "MEITUAN", which keeps it apart from the
        /// other providers.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "美团";

        public override string Url => "https://developer.meituan.com/docs/biz/biz_wmh5api_da85b8ae-b59b-4c72-815a-af7048706db0";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope defaults to an empty string and its length bounds run from 0 to 100, so a
            // blank value passes, as the prompt text asks.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("")
                  .SetOnShow("请输入Scope,填空值即可", "请输入Scope", "")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "Scope请输入100字符以内")));

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // All config fields are copied even where Meituan may not use them. redirectUri is
            // taken from callbackUrl, and a fresh DefaultAuthStateCache is created on each call.
            return new MeituanAuthRequest(new ClientConfig()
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
