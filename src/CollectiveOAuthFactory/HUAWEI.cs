/*
 * Attaches one OAuth provider to the CollectiveOAuthFactory base by giving it a name, a
 * documentation link and a Scope field, and by building a HuaweiAuthRequest from the saved config.
 * The inherited flow calls GetRequest for the authorize redirect and again for the callback login,
 * each time with the relevant callback address.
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
    public class HUAWEI : CollectiveOAuthFactory
    {
        public override string Key => base.Key + GetType().Name;

        public override string Name => "华为";

        public override string Url => "https://developer.huawei.com/consumer/cn/devservice/doc/30101";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // The default scope is a percent-encoded string of 60 characters, which is under
                // the 100 bound. A longer scope would exceed it.
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("https%3A%2F%2Fwww.huawei.com%2Fauth%2Faccount%2Fbase.profile").SetOnShow("请输入Scope,例如:https%3A%2F%2Fwww.huawei.com%2Fauth%2Faccount%2Fbase.profile", "请输入Scope", "请输入Scope").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            // The encoded scope is copied unchanged into ClientConfig, along with the other config
            // fields and the callback URL.
            return new HuaweiAuthRequest(new ClientConfig()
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
