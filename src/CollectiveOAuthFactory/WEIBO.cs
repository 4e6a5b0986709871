/*
 * Platform entry for WEIBO in the CollectiveOAuthFactory family. It gives a display name and a
 * fixed reference address, adds an optional Scope field to the shared config form, and builds a
 * Come.CollectiveOAuth request from a saved ThirtPartyOAuthConfig and a callback URL.
 */
using Lanravia.Enum;

namespace Lanravia.CollectiveOAuthFactory
{
    public class WEIBO   : CollectiveOAuthFactory
    {  
        public override string Key
        {
            // The base key plus the class name keeps this key distinct from the other platforms'.
            get { return base.Key + GetType().Name; }
        }
        public override string Name
        {
            get { return "微博"; }
        }
        public override string Url
        {
            get
            {
                return "https://open.weibo.com/wiki/%E6%8E%88%E6%9D%83%E6%9C%BA%E5%88%B6%E8%AF%B4%E6%98%8E";
            }
        }
        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            // Base fields come first, then Scope, then the common fields. Scope may be left empty
            // (0–100 characters) and starts blank.
            base.UpdateFormValidator(formValidator);
            formValidator.AddFormValidatorItem(
                op =>
                {
                    op.Creat<Models.ThirtPartyOAuthConfig>("Scope", m => m.Scope, DoNetControl.文本框)
                    .SetDefaultValue("")
                    .SetOnShow("请输入Scope,可空", "请输入Scope", "")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "Scope请输入100字符以内"));
                }
            );
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override Come.CollectiveOAuth.Request.IAuthRequest GetRequest(Models.ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Every config field is copied into a new ClientConfig, the callback becomes the
            // redirect URI, and a new DefaultAuthStateCache is created per call.
            return new Come.CollectiveOAuth.Request.WeiboAuthRequest(new Come.CollectiveOAuth.Config.ClientConfig()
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
