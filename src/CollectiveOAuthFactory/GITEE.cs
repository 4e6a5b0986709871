/*
 * Ties one OAuth provider to the CollectiveOAuthFactory base with a display name, a documentation
 * link, a Scope form field and a GiteeAuthRequest. The form gains the inherited credential items,
 * this Scope item and the inherited tip, in that order, and GetRequest maps the stored values into
 * the library's ClientConfig.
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
    public class GITEE : CollectiveOAuthFactory
    {
        /// <summary>
        /// The base prefix and the runtime type name give "CollectiveOAuth_GITEE".
        /// </summary>
        public override string Key => base.Key + GetType().Name;

        public override string Name => "码云";

        public override string Url => "https://gitee.com/api/v5/oauth_doc#/list_1";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // The default "user_info" is required to be non-empty by the lower bound of "1".
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("user_info").SetOnShow("请输入Scope,例如:user_info", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            return new GiteeAuthRequest(new ClientConfig()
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
