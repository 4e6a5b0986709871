/*
 * Registers QQ as an OAuth provider. Its form gets two fields, a required Scope and an optional
 * UnionId, between the two base form calls. GetRequest builds a QQAuthRequest from a stored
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
    /// 腾讯QQ
    /// </summary>
    public class QQ : CollectiveOAuthFactory
    {

        /// <summary>
        /// The key is base.Key followed by "QQ", so the class name is part of the persisted key.
        /// </summary>
        public override string Key => base.Key + this.GetType().Name;

        public override string Name => "腾讯QQ";

        public override string Url => "https://wiki.connect.qq.com/%E4%BD%BF%E7%94%A8authorization_code%E8%8E%B7%E5%8F%96access_token";

        public override void UpdateFormValidator(FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);
            // Scope defaults to "get_user_info" and needs 1 to 100 characters. The UnionId item
            // chained below uses a lower bound of 0 with an empty default, so it may stay blank
            // when only one app is used.
            formValidator
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.Scope), m => m.Scope)
                  .SetDefaultValue("get_user_info")
                  .SetOnShow("请输入Scope,例如:get_user_info", "请输入Scope", "请输入Scope")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内")))
                  .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthConfig>(nameof(ThirtPartyOAuthConfig.UnionId), m => m.UnionId)
                  .SetDefaultValue("")
                  .SetOnShow("请输入多应用统一UnionId，用不到可空", "请输入多应用统一UnionId", "")
                  .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "UnionId请输入100字符以内")));

            // Runs after both QQ fields are added, so the common items follow Scope and UnionId.
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // UnionId from the form is copied into unionId along with every other config field.
            // The redirect URI is callbackUrl, and each call gets a fresh DefaultAuthStateCache.
            return new QQAuthRequest(new ClientConfig()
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
