/*
 * Fits one OAuth provider into the CollectiveOAuthFactory base by naming it, linking its
 * documentation and adding a Scope field to the admin form. It also builds an ElemeAuthRequest
 * from the stored config and callback address, which the base's Authorization and Callback methods
 * use.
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
    public class ELEME : CollectiveOAuthFactory
    {
        /// <summary>
        /// Evaluates to "CollectiveOAuth_ELEME", taken from the base prefix and the runtime type
        /// name.
        /// </summary>
        public override string Key => base.Key + GetType().Name;

        public override string Name => "饿了么";

        public override string Url => "https://open.shop.ele.me/openapi/documents/khd001";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // Scope defaults to "all" and needs at least one character, since the lower bound
                // is "1".
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("all").SetOnShow("请输入Scope,例如:all", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            return new ElemeAuthRequest(new ClientConfig()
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
