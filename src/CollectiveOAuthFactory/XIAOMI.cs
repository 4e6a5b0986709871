/*
 * Platform entry for XIAOMI in the CollectiveOAuthFactory family. It provides a display name and a
 * fixed reference address, adds an optional Scope field with a preset default to the shared config
 * form, and builds a Come.CollectiveOAuth request from a saved ThirtPartyOAuthConfig and a
 * callback URL.
 */
using Lanravia.Enum;

namespace Lanravia.CollectiveOAuthFactory
{
    public class XIAOMI   : CollectiveOAuthFactory
    {  
        public override string Key
        {
            // The class name appended to the base key makes this key unique among the platforms.
            get { return base.Key + GetType().Name; }
        }
        public override string Name
        {
            get { return "小米"; }
        }
        public override string Url
        {
            get
            {
                return "https://dev.mi.com/console/doc/detail?pId=711";
            }
        }
        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            // Base fields, then Scope, then the common fields. Scope is optional (0–100
            // characters); its default already contains percent-encoded spaces between the scopes.
            base.UpdateFormValidator(formValidator);
            formValidator.AddFormValidatorItem(
                op =>
                {
                    op.Creat<Models.ThirtPartyOAuthConfig>("Scope", m => m.Scope, DoNetControl.文本框)
                    .SetDefaultValue("user/profile%20user/openIdV2%20user/phoneAndEmail")
                    .SetOnShow("请输入Scope,可空", "请输入Scope", "")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "Scope请输入100字符以内"));
                }
            );
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override Come.CollectiveOAuth.Request.IAuthRequest GetRequest(Models.ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Copies the saved config into a new ClientConfig with the callback as redirect URI
            // and gives the request a new DefaultAuthStateCache.
            return new Come.CollectiveOAuth.Request.XiaoMiAuthRequest(new Come.CollectiveOAuth.Config.ClientConfig()
            {
                clientId = oAuthConfig.ClientId,
                clientSecret = oAuthConfig.ClientSecret,
                alipayPublicKey = oAuthConfig.AlipayPublicKey,
                scope = oAuthConfig.Scope,
                stackOverflowKey = oAuthConfig.StackOverflowKey,
                unionId = oAuthConfig.UnionId,
                agentId = oAuthConfig.AgentId,
                redirectUri = callbackUrl
            }, new Come.CollectiveOAuth.Cache.DefaultAuthStateCache());
        }
    }
}
