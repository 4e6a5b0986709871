/*
 * Checks the rules that the manager classes, filters and OAuth controller keep for the admin
 * screens. These cover one configuration per platform and per binder, field lengths and
 * per-platform form fields, which binders offer sign-in links, link uniqueness, unbinding only
 * one's own links, menu rights, and single-use state on the callback. Each test starts from reset
 * data with admin 1 signed in, and admin 1 passes every filter check made here. Refusals are read
 * from codes and messages and confirmed by counting rows.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Mvc;
using Lanravia;
using Lanravia.BLL;
using Lanravia.Models;
using Xunit;

namespace Security.Tests
{
    /// <summary>The rules that the administrator tasks rest on: forms, one row per platform or binder, links, rights, state.</summary>
    public class RulesTests
    {
        public RulesTests()
        {
            TestSite.ResetData();
            TestSite.Request("/", "", null, 1);
        }

        /// <summary>
        /// Builds a configuration that passes every check; its Scope is empty, which the theory
        /// below shows Github accepts.
        /// </summary>
        private static ThirtPartyOAuthConfig Github() => new ThirtPartyOAuthConfig
        { ThirdPartyType = Given.Github, Name = "Github", Icon = "github", ClientId = "cid", ClientSecret = "secret", Scope = "" };

        private static string[] Fields(string type) => ThirtPartyOAuthConfigManager.GetFormValidator(type, "1").formValidatorArray.Select(x => x.Name).ToArray();

        [Fact]
        public void OneConfigurationPerPlatformAndPerBinder()
        {
            Assert.True(ThirtPartyOAuthConfigManager.Insert(Github()).success);
            // A second row for the same platform or binder type is refused with 1001.
            Assert.Equal(1001, ThirtPartyOAuthConfigManager.Insert(Github()).code);
            var binder = new ThirtPartyOAuthBinderConfig { BinderType = Given.Binder, LoginRedirectUrl = "/a", BindRedirectUrl = "/b" };
            Assert.True(ThirtPartyOAuthBinderConfigManager.Insert(binder).success);
            Assert.Equal(1001, ThirtPartyOAuthBinderConfigManager.Insert(binder).code);
            // Both counts are non-negative whole numbers, so a product of 1 means each table holds
            // exactly one row.
            Assert.Equal(1, Given.Count("thirtpartyoauthconfig") * Given.Count("thirtpartyoauthbinderconfig"));
        }

        [Fact]
        public void Config_WithAnEmptyOrUnknownPlatformIsRefused()
        {
            // Null and empty types get the same message that an unknown type gets on update below.
            foreach (var type in new[] { null, "" })
            {
                var config = Github();
                config.ThirdPartyType = type;
                Assert.Equal("请选择平台", ThirtPartyOAuthConfigManager.Insert(config).showMessage);
            }
            var edit = Github();
            // The successful insert returns the saved row as content, which supplies the ID the
            // update targets.
            edit.ID = ((ThirtPartyOAuthConfig)ThirtPartyOAuthConfigManager.Insert(Github()).content).ID;
            edit.ThirdPartyType = "CollectiveOAuth_NOPE";
            Assert.Equal("请选择平台", ThirtPartyOAuthConfigManager.Update(edit).showMessage);
            // Only the Github row exists, so neither the refused inserts nor the refused update
            // wrote anything.
            Assert.Equal(Given.Github, TestSite.Sql("SELECT string_agg(\"ThirdPartyType\", ',') FROM thirtpartyoauthconfig"));
        }

        /// <summary>
        /// Each case sets one field to a string of the given length. A 21-character Name and an
        /// empty ClientId are refused, an empty Scope passes for Github but not for the GITEE type,
        /// and a 500-character StackOverflowKey passes.
        /// </summary>
        [Theory]
        [InlineData(Given.Github, "Name", 21, "平台名称请输入20字符以内")]
        [InlineData(Given.Github, "ClientId", 0, "ClientId/ApiKey/AppID请输入100字符以内")]
        [InlineData(Given.Github, "Scope", 0, null)]
        [InlineData("CollectiveOAuth_GITEE", "Scope", 0, "Scope请输入100字符以内")]
        [InlineData("CollectiveOAuth_STACK_OVERFLOW", "StackOverflowKey", 500, null)]
        public void ConfigForm_ChecksEachFieldsLength(string type, string field, int length, string refusal)
        {
            var config = Github();
            config.ThirdPartyType = type;
            // Scope and StackOverflowKey start out non-empty, so only the field under test can
            // cause a refusal.
            config.Scope = "s";
            config.StackOverflowKey = "k";
            // The property is looked up by name through reflection, so a field name that does not
            // exist throws here.
            typeof(ThirtPartyOAuthConfig).GetProperty(field).SetValue(config, new string('x', length));
            var result = ThirtPartyOAuthConfigManager.Insert(config);
            // A null refusal means the insert must succeed with the standard success message and
            // leave exactly one row.
            Assert.Equal(refusal ?? "操作成功！", result.showMessage);
            Assert.Equal(refusal == null ? 1 : 0, Given.Count("thirtpartyoauthconfig"));
        }

        [Fact]
        public void ConfigForm_HoldsThePlatformsOwnFields_AndAnUnknownPlatformOnlyTheSelector()
        {
            Assert.Contains("AlipayPublicKey", Fields("CollectiveOAuth_ALIPAY_MP"));
            Assert.Contains("StackOverflowKey", Fields("CollectiveOAuth_STACK_OVERFLOW"));
            Assert.Contains("AgentId", Fields("CollectiveOAuth_WECHAT_ENTERPRISE"));
            Assert.Contains("UnionId", Fields(Given.QQ));
            // Github's form holds none of the fields that belong to the other platforms.
            Assert.Empty(Fields(Given.Github).Intersect(new[] { "AlipayPublicKey", "StackOverflowKey", "AgentId", "UnionId" }));
            Assert.Equal(new[] { "ThirdPartyType" }, Fields("CollectiveOAuth_NOPE"));
            Assert.Equal(new[] { "ThirdPartyType" }, Fields(""));
        }

        [Fact]
        public void SupportBinderAuths_NeedADiscoveredBinderWithConfiguration_AndCarryItsSignInUrls()
        {
            Given.Config();
            // A platform configuration alone is not enough; without a binder row, no sign-in
            // entries are offered.
            Assert.Empty(ThirtPartyOAuthFactory.GetSupportBinderAuths(Given.Binder));
            Given.BinderConfig("", "");
            // A binder name that matches no discovered binder gives nothing, even though a binder
            // row now exists for the real one.
            Assert.Empty(ThirtPartyOAuthFactory.GetSupportBinderAuths("NoSuchBinder"));
            // With empty bind and login lists the configured platform is still offered, and its
            // address has the form /oauth/{type}/authorization/{binder}, the same path
            // Given.Authorize requests.
            var auth = Assert.Single(ThirtPartyOAuthFactory.GetSupportBinderAuths(Given.Binder));
            Assert.Equal("Github", auth.Name);
            Assert.Equal("/oauth/CollectiveOAuth_GITHUB/authorization/PermissionsAdminOAuthBinder", auth.AuthorizationUrl);
        }

        [Fact]
        public void Links_DuplicateRefused_AndOneAdminPerProviderAccount()
        {
            var other = Given.Admin();
            PermissionsAdminOAuth Link(long user, string type = Given.Github) => new PermissionsAdminOAuth { ThirdPartyType = type, UserID = user, OpenID = "o" };
            Assert.True(PermissionsAdminOAuthManager.Insert(Link(1)).success);
            // Repeating the same admin, platform and open id gives 1001, the same platform and
            // open id for another admin gives 1003, and the same open id on QQ is accepted.
            Assert.Equal(1001, PermissionsAdminOAuthManager.Insert(Link(1)).code);
            Assert.Equal(1003, PermissionsAdminOAuthManager.Insert(Link(other)).code);
            Assert.True(PermissionsAdminOAuthManager.Insert(Link(other, Given.QQ)).success);
            Assert.Equal(2, Given.Count("permissionsadminoauth"));
        }

        [Fact]
        public void Unbind_RemovesOnlyTheCallersOwnLinks()
        {
            var other = Given.Admin();
            var mine = Given.Link(other, "a");
            var theirs = Given.Link(1, "b");
            Assert.False(Given.Api(c => c.PermissionsAdminOAuthUnBind(1), "id=" + theirs, other).success);
            // The form repeats the id key; with both ids the call succeeds but removes only the
            // caller's link, while asking for the other admin's link alone fails.
            Assert.True(Given.Api(c => c.PermissionsAdminOAuthUnBind(1), $"id={mine}&id={theirs}", other).success);
            Assert.Equal(theirs, Given.Id("SELECT \"ID\" FROM permissionsadminoauth"));
        }

        [Fact]
        public void MenuRights_NeedAnActiveAdminInAnActiveRoleHoldingTheName()
        {
            // The role holds only the list menu name, so the list check passes and the add check
            // gives 1003.
            var admin = PermissionsAdminManager.GetModelbyId(Given.Admin("ThirtPartyOAuthConfigList"));
            Assert.True(AdminHelper.CheckMenus(admin, "ThirtPartyOAuthConfigList").success);
            Assert.Equal(1003, AdminHelper.CheckMenus(admin, "ThirtPartyOAuthConfigAdd").code);
            // An empty menu name passes for this admin, while a null admin gives 1000.
            Assert.True(AdminHelper.CheckMenus(admin, "").success);
            Assert.Equal(1000, AdminHelper.CheckMenus(null, "").code);
            // Holding the name is not enough when either the admin or the role is inactive.
            Assert.False(AdminHelper.CheckMenus(PermissionsAdminManager.GetModelbyId(Given.Admin("ThirtPartyOAuthConfigList", active: false)), "ThirtPartyOAuthConfigList").success);
            Assert.False(AdminHelper.CheckMenus(PermissionsAdminManager.GetModelbyId(Given.Admin("ThirtPartyOAuthConfigList", roleActive: false)), "ThirtPartyOAuthConfigList").success);

            var listOnly = Given.Page(c => c.ThirtPartyOAuthConfigList(1), "", admin.ID);
            // The list page leaves out the add and delete actions for an admin without those
            // rights, while admin 1's page includes delete.
            Assert.DoesNotContain("ThirtPartyOAuthConfigAdd", listOnly);
            Assert.DoesNotContain("ThirtPartyOAuthConfigDelete", listOnly);
            Assert.Contains("ThirtPartyOAuthConfigDelete", Given.Page(c => c.ThirtPartyOAuthConfigList(1)));
        }

        private static ResultModel ApiRefusal(string menu, long adminId)
        {
            TestSite.Request("/api/1/ThirdPartyOAuth_ApiManager/Action", "", "", adminId);
            var request = new HttpRequestMessage();
            request.SetConfiguration(new HttpConfiguration());
            var context = new HttpActionContext { ControllerContext = new HttpControllerContext { Request = request } };
            new ApiAdminValidateAttribute(menu, false).OnActionExecuting(context);
            // A refusal is left in context.Response with a ResultModel inside; when the filter
            // lets the call through, the response stays null and so does the return value.
            return (ResultModel)((ObjectContent)context.Response?.Content)?.Value;
        }

        private static string PageRefusal(string menu, long adminId)
        {
            TestSite.Request("/1/ThirdPartyOAuth_Manager/Action", "", null, adminId);
            var context = new ActionExecutingContext();
            new PageAdminValidateAttribute(menu).OnActionExecuting(context);
            // The page filter's refusal is a ContentResult; null here means the action may run.
            return (context.Result as ContentResult)?.Content;
        }

        [Fact]
        public void Filters_RefuseSignedOutDisabledAndUnentitledAdmins()
        {
            // A caller with no admin id gets the sign-in message, an admin in an inactive role
            // gets 1004, and an admin lacking the menu gets 1003.
            Assert.Equal("请先登录！", ApiRefusal("ThirtPartyOAuthConfigList", 0).showMessage);
            Assert.Equal(1004, ApiRefusal("ThirtPartyOAuthConfigList", Given.Admin("ThirtPartyOAuthConfigList", roleActive: false)).code);
            Assert.Equal(1003, ApiRefusal("ThirtPartyOAuthConfigDelete", Given.Admin("ThirtPartyOAuthConfigList")).code);
            // Admin 1 passes even for delete, and an empty menu name lets a fresh admin through.
            Assert.Null(ApiRefusal("ThirtPartyOAuthConfigDelete", 1));
            Assert.Null(ApiRefusal("", Given.Admin()));

            // The page filter refuses an admin whose role lacks the menu, asks a signed-out caller
            // to sign in, and lets admin 1 through.
            Assert.Contains("没有权限", PageRefusal("ThirtPartyOAuthConfigList", Given.Admin()));
            Assert.Contains("请先登录！", PageRefusal("", 0));
            Assert.Null(PageRefusal("ThirtPartyOAuthConfigList", 1));
        }

        [Fact]
        public void Callback_AcceptsOnlyAFreshStateIssuedForThatPlatform()
        {
            Given.Config();
            Given.Config("CollectiveOAuth_GITEE", "Gitee");
            Given.BinderConfig("", Given.Github);
            // Admin 1 is linked to the open id that Given.OpenId gives for code alice, so a
            // callback that gets through ends in a login redirect.
            Given.Link(1, Given.OpenId("alice"));

            // A state that was never issued is refused.
            Assert.Equal("授权失败", Given.Text(Given.Callback("alice", "forged")));
            // A state issued for the GITEE type is refused on the Github callback.
            Assert.Equal("授权失败", Given.Text(Given.Callback("alice", Given.State(Given.Authorize("CollectiveOAuth_GITEE")))));
            // A freshly issued state with an empty code is refused.
            Assert.Equal("授权失败", Given.Text(Given.Callback("", Given.State(Given.Authorize()))));
            var state = Given.State(Given.Authorize());
            Assert.IsType<RedirectResult>(Given.Callback("alice", state));
            // Once a state has succeeded, using it again is refused.
            Assert.Equal("授权失败", Given.Text(Given.Callback("alice", state)));
        }
    }
}
