/*
 * Adds one OAuth provider to the CollectiveOAuthFactory base with a display name, a documentation
 * link shown as a tip, a Scope field and a KujialeAuthRequest. UpdateFormValidator places the
 * Scope item between the inherited credential items and the inherited tip. GetRequest maps the
 * stored ThirtPartyOAuthConfig and callback URL into the library's ClientConfig.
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
    public class KUJIALE : CollectiveOAuthFactory
    {
        /// <summary>
        /// Evaluates to "CollectiveOAuth_KUJIALE".
        /// </summary>
        public override string Key => base.Key + GetType().Name;

        public override string Name => "酷家乐";

        public override string Url => "https://open.kujiale.com/pub/saas/open-platform/doc-detail?app_id=2&tree_tab=a&doc_tab=doc&node_id=95&node_type=1";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // The default "get_user_info" is 13 characters, and the lower bound of "1" rules
                // out an empty scope.
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("get_user_info").SetOnShow("请输入Scope,例如:get_user_info", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // A fresh DefaultAuthStateCache is passed in with each request built here.
            return new KujialeAuthRequest(new ClientConfig()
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
