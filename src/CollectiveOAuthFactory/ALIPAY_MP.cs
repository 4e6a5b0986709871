/*
 * Plugs one OAuth provider into the shared CollectiveOAuthFactory flow by supplying a display
 * name, a documentation link, admin form fields and the library request object.
 * UpdateFormValidator adds the inherited ClientId and ClientSecret items first, then a Scope item
 * and a public-key item, and finally the inherited documentation tip. GetRequest turns the saved
 * ThirtPartyOAuthConfig into an AlipayMpAuthRequest, which the base Authorization and Callback
 * methods then drive.
 */
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;
using Come.CollectiveOAuth.Models;
using Come.CollectiveOAuth.Request;
using Come.CollectiveOAuth.Utils;
using System.Web;
using System.Web.Mvc;
using Lanravia.Models;
using Lanravia.Enum;

namespace Lanravia.CollectiveOAuthFactory
{
    public class ALIPAY_MP : CollectiveOAuthFactory
    {
        /// <summary>
        /// The base prefix joined with the runtime type name gives "CollectiveOAuth_ALIPAY_MP", so
        /// renaming the class also changes the key.
        /// </summary>
        public override string Key => base.Key + GetType().Name;

        public override string Name => "支付宝服务窗";

        public override string Url => "https://opendocs.alipay.com/open/263/105809";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("auth_user").SetOnShow("请输入Scope,例如:auth_user", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            }).AddFormValidatorItem(x => {
                // Only this factory's form collects this value, and GetRequest passes it on as
                // alipayPublicKey.
                x.Creat<ThirtPartyOAuthConfig>("支付宝公钥", t => t.AlipayPublicKey, DoNetControl.文本框).SetDefaultValue("").SetOnShow("请输入支付宝公钥", "请输入支付宝公钥", "请输入支付宝公钥").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "500", "支付宝公钥请输入500字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // Every config field is copied whatever the provider, and a new DefaultAuthStateCache
            // is made on each call.
            return new AlipayMpAuthRequest(new ClientConfig()
            {
                clientId = oAuthConfig.ClientId,
                clientSecret = oAuthConfig.ClientSecret,
                alipayPublicKey = oAuthConfig.AlipayPublicKey,
                scope = oAuthConfig.Scope,
                stackOverflowKey = oAuthConfig.StackOverflowKey,
                unionId = oAuthConfig.UnionId,
                agentId = oAuthConfig.AgentId,
                redirectUri = callbackUrl,
            }, new DefaultAuthStateCache());
        }
    }
}
