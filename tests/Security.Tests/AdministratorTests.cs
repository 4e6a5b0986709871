/*
 * xUnit tests drive the third-party OAuth admin and login controllers through their public
 * actions, usually via the Given and TestSite helpers. They cover provider settings and binder
 * settings from add through delete, the link list, bind and unbind, the sign-in start URL, the
 * callback sign-in, the Eleme check and the permission log. A theory repeats the whole sign-in
 * path for each registered factory. Each test starts from data reset by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Lanravia;
using Lanravia.Controllers;
using Lanravia.ThirdPartyOAuth;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests
{
    /// <summary>What an administrator does in this part, each from its start.</summary>
    public class AdministratorTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact and theory case, so ResetData runs before
        /// each one and row counts and IDs start fresh.
        /// </summary>
        public AdministratorTests() => TestSite.ResetData();

        [Fact]
        public void ProviderSettings_AddListEditDelete_WithTestSignInButton()
        {
            Assert.Contains("data-name=\"ClientSecret\"", Given.Page(c => c.ThirtPartyOAuthConfigAdd(1), "ThirdPartyType=" + Given.Github));
            // The form is posted as a URL-encoded body; on failure, showMessage becomes the
            // assertion message.
            var add = Given.Api(c => c.ThirtPartyOAuthConfigAdd(1), "ThirdPartyType=CollectiveOAuth_GITHUB&Name=Github&Icon=github&ClientId=cid&ClientSecret=secret&Scope=user");
            Assert.True(add.success, add.showMessage);
            // Right after the reset, this is the only row in the table.
            var id = Given.Id("SELECT \"ID\" FROM thirtpartyoauthconfig");
            Assert.Contains("value=\"cid\"", Given.Page(c => c.ThirtPartyOAuthConfigEdit(1), "id=" + id));

            var edit = Given.Api(c => c.ThirtPartyOAuthConfigEdit(1), $"id={id}&ThirdPartyType=CollectiveOAuth_GITHUB&Name=GH&Icon=github&ClientId=cid2&ClientSecret=secret&Scope=user");
            Assert.True(edit.success, edit.showMessage);
            var list = Given.Api(c => c.ThirtPartyOAuthConfigList(1, new ThirdPartyOAuth_ApiManagerController.GetThirtPartyOAuthConfigListModel { ThirdPartyType = Given.Github }));
            var row = Assert.Single(Given.Rows(list));
            Assert.Equal("GH", (string)row["cells"]["Name"]);
            // The row's test button carries the provider type, which the page's data-url template
            // places into the authorization path for {value}.
            Assert.Equal(Given.Github, (string)row["buttons"]["Test_ID"]);
            Assert.Empty(Given.Rows(Given.Api(c => c.ThirtPartyOAuthConfigList(1, new ThirdPartyOAuth_ApiManagerController.GetThirtPartyOAuthConfigListModel { ThirdPartyType = Given.QQ }))));
            var page = Given.Page(c => c.ThirtPartyOAuthConfigList(1));
            Assert.Contains("data-url=\"/oauth/{value}/authorization/PermissionsAdminOAuthBinder\"", page);
            // Exactly 28 of the keys from GetSupportAuths must appear as option values on the list
            // page.
            Assert.Equal(28, ThirtPartyOAuthFactory.GetSupportAuths().Count(x => page.Contains("value=\"" + x.Key + "\"")));

            Assert.True(Given.Api(c => c.ThirtPartyOAuthConfigDelete(1), "id=" + id).success);
            Assert.Equal(0, Given.Count("thirtpartyoauthconfig"));
            TestSite.Request("/99/ThirdPartyOAuth_Manager/ThirtPartyOAuthConfigList", "", null, 1);
            // An unknown site id of 99 makes the list action return HttpNotFoundResult.
            Assert.IsType<HttpNotFoundResult>(new ThirdPartyOAuth_ManagerController().ThirtPartyOAuthConfigList(99));
        }

        [Fact]
        public void BinderSettings_AddListEditDelete()
        {
            Given.Config();
            var addPage = Given.Page(c => c.ThirtPartyOAuthBinderConfigAdd(1));
            Assert.Contains("value=\"PermissionsAdminOAuthBinder\"", addPage);
            // The substring matches the order UIHtml.Control writes a checkbox in: name first,
            // then value.
            Assert.Contains("name=\"OAuthLoginTypes\" value=\"CollectiveOAuth_GITHUB\"", addPage);
            var add = Given.Api(c => c.ThirtPartyOAuthBinderConfigAdd(1), "BinderType=PermissionsAdminOAuthBinder&OAuthBindTypes=CollectiveOAuth_GITHUB&OAuthLoginTypes=CollectiveOAuth_GITHUB&LoginRedirectUrl=/a&BindRedirectUrl=/b");
            Assert.True(add.success, add.showMessage);
            var id = Given.Id("SELECT \"ID\" FROM thirtpartyoauthbinderconfig");

            // An empty OAuthBindTypes clears the bind types while the login types are kept.
            var edit = Given.Api(c => c.ThirtPartyOAuthBinderConfigEdit(1), $"id={id}&BinderType=PermissionsAdminOAuthBinder&OAuthBindTypes=&OAuthLoginTypes=CollectiveOAuth_GITHUB&LoginRedirectUrl=/a2&BindRedirectUrl=/b");
            Assert.True(edit.success, edit.showMessage);
            Assert.Contains("value=\"/a2\"", Given.Page(c => c.ThirtPartyOAuthBinderConfigEdit(1), "id=" + id));
            var row = Assert.Single(Given.Rows(Given.Api(c => c.ThirtPartyOAuthBinderConfigList(1, null))));
            Assert.Equal("管理员绑定", (string)row["cells"]["Title"]);
            Assert.Equal("/a2", (string)row["cells"]["LoginRedirectUrl"]);
            Assert.Contains("ThirtPartyOAuthBinderConfigDelete", Given.Page(c => c.ThirtPartyOAuthBinderConfigList(1)));

            Assert.True(Given.Api(c => c.ThirtPartyOAuthBinderConfigDelete(1), "id=" + id).success);
            Assert.Equal(0, Given.Count("thirtpartyoauthbinderconfig"));
        }

        [Fact]
        public void AdminLinksList_SearchByAdminAndTime_Delete()
        {
            var other = Given.Admin();
            Given.Link(1, "a");
            var link = Given.Link(other, "b");
            // The local helper lists links for the second admin, filtered by an optional time
            // range.
            ResultModel List(DateTime? min, DateTime? max) => Given.Api(c => c.PermissionsAdminOAuthList(1,
                new ThirdPartyOAuth_ApiManagerController.GetPermissionsAdminOAuthListModel { PermissionsAdminId = other, MinTime = min, MaxTime = max }));

            // A window from one hour before to one hour after now holds the link just made; the
            // row id is compared as a string.
            Assert.Equal(link.ToString(), (string)Assert.Single(Given.Rows(List(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1))))["id"]);
            // A null minimum leaves no lower bound, and a maximum one hour ago excludes the new
            // link.
            Assert.Empty(Given.Rows(List(null, DateTime.Now.AddHours(-1))));
            // Without filters, both admins' links are listed.
            Assert.Equal(2, Given.Rows(Given.Api(c => c.PermissionsAdminOAuthList(1, new ThirdPartyOAuth_ApiManagerController.GetPermissionsAdminOAuthListModel()))).Count);
            var page = Given.Page(c => c.PermissionsAdminOAuthList(1));
            Assert.Contains("name=\"PermissionsAdminId\"", page);
            Assert.Contains("name=\"MinTime\"", page);

            Assert.True(Given.Api(c => c.PermissionsAdminOAuthDelete(1), "id=" + link).success);
            Assert.Equal(1, Given.Count("permissionsadminoauth"));
        }

        [Fact]
        public void MyLinks_ShowBindForUnboundAndUnbindForBound()
        {
            Given.Config();
            Given.Config(Given.QQ, "QQ");
            // GitHub and QQ are allowed for both binding and sign-in.
            Given.BinderConfig(Given.Github + "," + Given.QQ, Given.Github + "," + Given.QQ);
            var link = Given.Link(1, "alice");
            Given.Link(Given.Admin(), "bob", Given.QQ);

            var rows = Given.Rows(Given.Api(c => c.PermissionsAdminOAuthBind(1)));
            // The rows follow the allowed types, not the links. Bob's QQ link belongs to another
            // admin, so QQ appears as unbound for admin 1.
            Assert.Equal(2, rows.Count);
            var bound = rows.Single(r => (string)r["cells"]["ThirdPartyType"] == "Github");
            Assert.Equal("已绑定", (string)bound["cells"]["OpenID"]);
            Assert.Equal(link.ToString(), (string)bound["buttons"]["Unbind_ID"]);
            var unbound = rows.Single(r => (string)r["cells"]["ThirdPartyType"] == "QQ");
            Assert.Contains("/oauth/CollectiveOAuth_QQ/authorization/PermissionsAdminOAuthBinder", (string)unbound["cells"]["OpenID"]);
            Assert.Contains("点击绑定", (string)unbound["cells"]["OpenID"]);
            Assert.Null((string)unbound["buttons"]["Unbind_ID"]);
            Assert.Contains("解除绑定", Given.Page(c => c.PermissionsAdminOAuthBind(1)));

            Assert.True(Given.Api(c => c.PermissionsAdminOAuthUnBind(1), "id=" + link).success);
            // Only admin 1's links are counted; the other admin's QQ link remains.
            Assert.Equal(0, Given.Count("permissionsadminoauth", "\"UserID\" = 1"));
        }

        [Fact]
        public void SignInStart_RedirectsToConsentWithClientIdCallbackAndFreshState()
        {
            Given.Config();
            var url = Given.Authorize();
            Assert.StartsWith("https://github.com/login/oauth/authorize?", url);
            var query = HttpUtility.ParseQueryString(new Uri(url).Query);
            // GitHub uses the default client_id parameter name from DefaultAuthRequest.
            Assert.Equal("cid", query["client_id"]);
            Assert.Equal("http://127.0.0.1:8080/oauth/CollectiveOAuth_GITHUB/callback/PermissionsAdminOAuthBinder", query["redirect_uri"]);
            Assert.NotEmpty(query["state"]);
            // Every Authorize call issues a new state.
            Assert.NotEqual(query["state"], Given.State(Given.Authorize()));

            // An unknown type and a type with no saved config (QQ here) both get the same "参数不全"
            // reply.
            Assert.Equal("参数不全", Given.Text(new OAuth2Controller().Authorization("CollectiveOAuth_NOPE", Given.Binder)));
            Assert.Equal("参数不全", Given.Text(new OAuth2Controller().Authorization(Given.QQ, Given.Binder)));
        }

        [Fact]
        public void Callback_SignsTheLinkedAdminInAndRedirects()
        {
            Given.Config();
            Given.BinderConfig(Given.Github, Given.Github);
            // In the stub, the openId is the SHA-256 hex of the callback's code, and the callback
            // below sends the code "alice".
            Given.Link(1, Given.OpenId("alice"));

            // The state comes from a real Authorize, so the cache entry holds the same source and
            // redirect URI that login checks.
            var result = Given.Callback("alice", Given.State(Given.Authorize()));
            Assert.Equal("/login-ok", ((RedirectResult)result).Url);
            Assert.Equal(1, AuthorizeIHelper.GetPrincipal<Lanravia.Models.PermissionsAdmin>().UserModel.ID);
            Assert.Equal("1", FormsAuthenticationTicketName());
            // The unknown binder name is echoed HTML-encoded, as E produces it.
            Assert.Equal("绑定方法未找到:&lt;x&gt;", Given.Text(Given.Callback("alice", Given.State(Given.Authorize(Given.Github, "<x>")), binder: "<x>")));
            // The state "s" was never issued and QQ has no config.
            Assert.Equal("参数不全", Given.Text(Given.Callback("alice", "s", Given.QQ)));
        }

        private static string FormsAuthenticationTicketName()
        {
            var cookie = HttpContext.Current.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName];
            // The name in the forms-auth ticket is the admin ID as text.
            return System.Web.Security.FormsAuthentication.Decrypt(cookie.Value).Name;
        }

        [Fact]
        public void ElemeVerification_AnswersOk()
        {
            var result = (JsonResult)new OAuth2Controller().ElemeVerification();
            Assert.Equal(JsonRequestBehavior.AllowGet, result.JsonRequestBehavior);
            // The action may answer a GET and returns the body {"error":"ok"}.
            Assert.Equal("{\"error\":\"ok\"}", JsonConvert.SerializeObject(result.Data));
        }

        [Fact]
        public void EveryChangeIsLoggedUnderItsRegisteredLogType()
        {
            Given.Api(c => c.ThirtPartyOAuthConfigAdd(1), "ThirdPartyType=CollectiveOAuth_GITHUB&Name=Github&Icon=github&ClientId=cid&ClientSecret=secret&Scope=user");
            // The second identical add is rejected, yet still logged; the assertion on row ID 2
            // below checks its message.
            Given.Api(c => c.ThirtPartyOAuthConfigAdd(1), "ThirdPartyType=CollectiveOAuth_GITHUB&Name=Github&Icon=github&ClientId=cid&ClientSecret=secret&Scope=user");
            Given.Api(c => c.ThirtPartyOAuthBinderConfigAdd(1), "BinderType=PermissionsAdminOAuthBinder&LoginRedirectUrl=/a&BindRedirectUrl=/b");
            Given.Api(c => c.PermissionsAdminOAuthDelete(1), "id=" + Given.Link(1, "a"));
            // Both the admin's delete and the unbind are logged under the
            // PermissionsAdminOAuthList key.
            Given.Api(c => c.PermissionsAdminOAuthUnBind(1), "id=" + Given.Link(1, "b"));

            // Rows are joined in ID order as key:name:first two characters of the message. For
            // example, a message starting "成功" yields "…:成功".
            Assert.Equal("ThirtPartyOAuthConfig:第三方授权管理:成功|ThirtPartyOAuthConfig:第三方授权管理:添加|ThirtPartyOAuthBinderConfig:授权绑定管理:成功|"
                + "PermissionsAdminOAuthList:第三方账号绑定管理:成功|PermissionsAdminOAuthList:第三方账号绑定管理:成功",
                TestSite.Sql("SELECT string_agg(\"LogKey\" || ':' || \"LogName\" || ':' || left(\"Message\", 2), '|' ORDER BY \"ID\") FROM permissionslog WHERE \"UserID\" = 1 AND \"UserName\" = 'admin'"));
            Assert.Contains("失败:该平台配置信息已经添加", (string)TestSite.Sql("SELECT \"Message\" FROM permissionslog WHERE \"ID\" = 2"));
        }

        /// <summary>
        /// Yields one theory case per factory key.
        /// </summary>
        public static IEnumerable<object[]> Factories => ThirtPartyOAuthFactory.GetOAuthFactories().Select(f => new object[] { f.Key });

        [Theory, MemberData(nameof(Factories))]
        public void EachFactory_HasItsForm_SendsToItsConsentPage_AndSignsInFromItsCallback(string type)
        {
            var fields = Lanravia.BLL.ThirtPartyOAuthConfigManager.GetFormValidator(type, "1").formValidatorArray.Select(x => x.Name);
            // Except gives the required fields that are missing from the form, so an empty result
            // means all six are present.
            Assert.Empty(new[] { "ThirdPartyType", "Name", "Icon", "ClientId", "ClientSecret", "CallBackUrl" }.Except(fields));
            Given.Config(type);
            Given.BinderConfig(type, type);
            Given.Link(1, Given.OpenId("alice"), type);

            var url = Given.Authorize(type);
            Assert.StartsWith("https://", url);
            // Whatever the platform calls the client id parameter (client_id, app_id, client_key
            // or appid), "cid" is always followed by another parameter.
            Assert.Contains("=cid&", url);
            // Uri.EscapeDataString is the same escaping DefaultAuthRequest.Escape applies to
            // redirect_uri.
            Assert.Contains("redirect_uri=" + Uri.EscapeDataString($"http://127.0.0.1:8080/oauth/{type}/callback/PermissionsAdminOAuthBinder"), url);
            // The state is read back from the consent URL, so the sign-in passes the one-time
            // state check for that type.
            Assert.Equal("/login-ok", ((RedirectResult)Given.Callback("alice", Given.State(url), type)).Url);
        }
    }
}
