/*
 * Binds one OAuth provider into the CollectiveOAuthFactory base with a name, a documentation link,
 * a Scope field and a GoogleAuthRequest. The form gets the credential items, Scope, and the
 * documentation tip, in that order. GetRequest then copies the stored values and callback address
 * into the library's ClientConfig.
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
    public class GOOGLE : CollectiveOAuthFactory
    {
        public override string Key => base.Key + GetType().Name;

        public override string Name => "Google(谷歌)";

        public override string Url => "https://developers.google.com/identity/protocols/OpenIDConnect";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // The default scope is stored already percent-encoded, with %20 between the three
                // names. It is 24 characters long, which fits the "1" to "100" bounds.
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("openid%20email%20profile").SetOnShow("请输入Scope,例如:openid%20email%20profile", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // The scope is handed to ClientConfig exactly as stored, encoded form included.
            return new GoogleAuthRequest(new ClientConfig()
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
