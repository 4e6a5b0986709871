/*
 * Registers a provider factory on top of CollectiveOAuthFactory with a fixed display name, a
 * documentation link, admin form fields and a BaiduAuthRequest built from the saved
 * ThirtPartyOAuthConfig. The base class calls GetRequest both to build the authorize redirect and
 * to finish login on the callback. Every value the form stores therefore reaches the request
 * through that one method.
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
    public class BAIDU : CollectiveOAuthFactory
    {
        public override string Key => base.Key + GetType().Name;

        public override string Name => "百度";

        public override string Url => "https://openauth.baidu.com/doc/regdevelopers.html";

        public override void UpdateFormValidator(UIContextBase.FormValidator formValidator)
        {
            base.UpdateFormValidator(formValidator);

            formValidator.AddFormValidatorItem(x => {
                // Scope may be left blank here, because the default is empty and the lower length
                // bound is "0" rather than the "1" used for ClientId.
                x.Creat<ThirtPartyOAuthConfig>("Scope", t => t.Scope, DoNetControl.文本框).SetDefaultValue("").SetOnShow("请输入Scope,可为空、basic或mobile", "请输入Scope", "").SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "Scope请输入100字符以内"));
            });

            base.UpdateFormValidatorCommon(formValidator);
        }

        public override IAuthRequest GetRequest(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl)
        {
            return new BaiduAuthRequest(new ClientConfig()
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
