/*
 * Platform entry for WECHAT_OPEN in the CollectiveOAuthFactory family. It supplies a display name
 * and a fixed reference address, adds a required Scope field to the shared config form, and turns
 * a saved ThirtPartyOAuthConfig plus a callback URL into a Come.CollectiveOAuth request object.
 */
using Lanravia.Enum;

namespace Lanravia.CollectiveOAuthFactory
{
    public class WECHAT_OPEN   : CollectiveOAuthFactory
    {  
        public override string Key
        {
            // Appending the class name to the base key gives each platform subclass a distinct
            // key.
            get { return base.Key + GetType().Name; }
        }
        public override string Name
        {
            get { return "微信网站应用扫码"; }
        }
        public override string Url
        {
            get
            {
                return "https://developers.weixin.qq.com/doc/oplatform/Website_App/WeChat_Login/Wechat_Login.html";
            }
        }
        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            // Fields are added in order: base fields, then Scope, then the common fields. Scope is
            // required here (1–100 characters) and prefilled with snsapi_login.
            base.UpdateFormValidator(formValidator);
            formValidator.AddFormValidatorItem(
                op =>
                {
                    op.Creat<Models.ThirtPartyOAuthConfig>("Scope", m => m.Scope, DoNetControl.文本框)
                    .SetDefaultValue("snsapi_login")
                    .SetOnShow("请输入Scope,例如:snsapi_login", "请输入Scope", "请输入Scope")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
                }
            );
            base.UpdateFormValidatorCommon(formValidator);
        }
        public override Come.CollectiveOAuth.Request.IAuthRequest GetRequest(Models.ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Copies every config field into a new ClientConfig with the callback as redirect URI,
            // and gives each request its own new DefaultAuthStateCache.
            return new Come.CollectiveOAuth.Request.WeChatOpenAuthRequest(new Come.CollectiveOAuth.Config.ClientConfig()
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
