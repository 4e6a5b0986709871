/*
 * Configures one OAuth provider on the CollectiveOAuthFactory base with a name, a documentation
 * link, a Scope field whose default lists several scopes, and a GitlabAuthRequest. The inherited
 * Authorization and Callback methods call GetRequest, which maps the saved ThirtPartyOAuthConfig
 * values and the callback address into a ClientConfig.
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
    public class GITLAB : CollectiveOAuthFactory
    {
        public override string Key => base.Key + GetType().Name;

        public override string Name => "Gitlab";

        public override string Url => "https://docs.gitlab.com/ee/api/oauth2.html";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // The default joins four scopes with "+" into a 30-character string, well under
                // the 100 bound. The lower bound of "1" keeps the field from being left empty.
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("read_user+openid+profile+email").SetOnShow("请输入Scope,例如:read_user+openid+profile+email", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // The scope string is passed as stored, including its "+" separators.
            return new GitlabAuthRequest(new ClientConfig()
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
