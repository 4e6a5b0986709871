/*
 * Adapts one OAuth provider to the shared CollectiveOAuthFactory flow by supplying a name, a
 * documentation link shown as a read-only tip, extra form fields and a CodingAuthRequest. The form
 * is built in three steps: the inherited credential items, then Scope, then the inherited tip.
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
    public class CODING : CollectiveOAuthFactory
    {
        /// <summary>
        /// The base prefix plus the runtime type name gives "CollectiveOAuth_CODING".
        /// </summary>
        public override string Key => base.Key + GetType().Name;

        public override string Name => "Coding扣钉";

        public override string Url => "https://coding.net/help/openapi#/";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // Scope defaults to "user" and has a lower length bound of "1", so it cannot be
                // left empty the way it can in factories whose bound is "0".
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("user").SetOnShow("请输入Scope,例如:user", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            // Called after the Scope item is added, so the documentation tip is the last item this
            // method adds.
            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            return new CodingAuthRequest(new ClientConfig()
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
