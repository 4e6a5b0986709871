/*
 * Drives the admin binder's Bind, Login and Binding against a database reset before every test,
 * with rows arranged through Given's SQL helpers. Bind first opens a new request carrying the
 * admin id, so each call sees its own signed-in admin or none. Outcomes are read from redirect
 * addresses, content text, result codes and row counts in permissionsadminoauth. SignedIn then
 * shows whether a login put a principal on the request.
 */
using System.Web.Mvc;
using Come.CollectiveOAuth.Models;
using Lanravia;
using Lanravia.Models;
using Xunit;

namespace Security.Tests
{
    /// <summary>OAuthBinderBase.Bind and the admin binder's Login and Binding.</summary>
    public class BinderTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from reset data and a
        /// request on the binder's callback path.
        /// </summary>
        public BinderTests()
        {
            TestSite.ResetData();
            TestSite.Request("/oauth/x/callback/PermissionsAdminOAuthBinder");
        }

        /// <summary>
        /// Only the token's ids are set, and unionId stays empty unless it is passed.
        /// </summary>
        private static AuthUser User(string openId, string unionId = "") => new AuthUser { token = new AuthToken { openId = openId, unionId = unionId } };

        private static ActionResult Bind(string type, string openId, long adminId = 0)
        {
            // With the default adminId of 0 the request has no signed-in admin, which is why
            // Binding fails in the tests that omit it.
            TestSite.Request("/oauth/x/callback/PermissionsAdminOAuthBinder", "", null, adminId);
            return new PermissionsAdminOAuthBinder().Bind(type, User(openId));
        }

        private static PermissionsAdmin SignedIn => AuthorizeIHelper.GetPrincipal<PermissionsAdmin>()?.UserModel;

        [Fact]
        public void Bind_RefusesMissingConfigurationAndPlatformsInNeitherList()
        {
            // Right after the reset no binder configuration exists, so Bind refuses before any
            // link is looked at.
            Assert.Equal("未找到该绑定方法的配置", Given.Text(Bind(Given.Github, "o")));
            Given.BinderConfig(Given.QQ, Given.QQ);
            Given.Link(1, "o");
            // Github is in neither list, so Bind refuses even though a matching link exists, and
            // nobody gets signed in.
            Assert.Equal("已停用该第三方平台", Given.Text(Bind(Given.Github, "o")));
            Assert.Null(SignedIn);
        }

        [Fact]
        public void Bind_TriesLoginFirst_ThenBinding_EachRedirectingToItsOwnAddress()
        {
            Given.BinderConfig(Given.Github, Given.Github);
            Given.Link(1, "linked");
            // "linked" already has a link, so Login succeeds and Bind redirects to
            // LoginRedirectUrl without adding a row, leaving the count at 1.
            Assert.Equal("/login-ok", ((RedirectResult)Bind(Given.Github, "linked", 1)).Url);
            Assert.Equal(1, Given.Count("permissionsadminoauth"));
            // "new" has no link, so Login fails and Binding links it to the signed-in admin 1,
            // then redirects to BindRedirectUrl.
            Assert.Equal("/bind-ok", ((RedirectResult)Bind(Given.Github, "new", 1)).Url);
            Assert.Equal(1, Given.Count("permissionsadminoauth", "\"OpenID\" = 'new' AND \"UserID\" = 1"));
        }

        [Fact]
        public void Bind_AnEmptyBindListLetsEveryPlatformBind()
        {
            // The bind list is empty and QQ is not in the login list, yet binding QQ still
            // succeeds.
            Given.BinderConfig("", Given.Github);
            Assert.Equal("/bind-ok", ((RedirectResult)Bind(Given.QQ, "new", 1)).Url);
            Assert.Equal(1, Given.Count("permissionsadminoauth", $"\"OpenID\" = 'new' AND \"ThirdPartyType\" = '{Given.QQ}'"));
        }

        [Fact]
        public void Bind_FailureShowsTheMessageOfTheLastAttempt()
        {
            // Github may only log in while QQ may do both; neither open id is linked and no admin
            // is signed in.
            Given.BinderConfig(Given.QQ, Given.Github + "," + Given.QQ);
            // Only Login runs for Github, so its failure text, which names the login address, is
            // what comes back.
            var loginOnly = Given.Text(Bind(Given.Github, "nobody"));
            Assert.Contains("授权失败", loginOnly);
            Assert.Contains("登录失败", loginOnly);
            Assert.Contains("url=/login-ok", loginOnly);
            // For QQ, Binding runs after Login fails, and the text is Binding's refusal for a
            // signed-out caller.
            Assert.Contains("管理员绑定必须先登录管理员账号才可以再授权绑定!", Given.Text(Bind(Given.QQ, "nobody")));
        }

        [Fact]
        public void Login_FindsTheLinkByOpenIdOrUnionId_AndRefreshesTheStoredIds()
        {
            var binder = new PermissionsAdminOAuthBinder();
            Given.Link(1, "o1");
            Assert.True(binder.Login(Given.Github, User("o1")).success);
            Assert.Equal(1, SignedIn.ID);

            TestSite.Request("/");
            // The stored open id "old" differs from the one presented, so only the union id u9 can
            // match.
            var byUnion = Given.Link(1, "old", Given.QQ, "u9");
            Assert.True(binder.Login(Given.QQ, User("new", "u9")).success);
            // A match by union id rewrites the stored OpenID to the presented one.
            Assert.Equal("new", TestSite.Sql($"SELECT \"OpenID\" FROM permissionsadminoauth WHERE \"ID\" = {byUnion}"));

            TestSite.Request("/");
            var none = binder.Login(Given.Github, User("other"));
            Assert.Equal(1000, none.code);
            Assert.Equal("登录失败", none.showMessage);
            Assert.Null(SignedIn);
        }

        [Fact]
        public void Login_OfADisabledAdminOrRole_Fails()
        {
            Given.Link(Given.Admin(active: false), "o1");
            Given.Link(Given.Admin(roleActive: false), "o2");
            // Both admins are linked, but the inactive admin gives 1002 and the active admin in an
            // inactive role gives 1004.
            Assert.Equal(1002, new PermissionsAdminOAuthBinder().Login(Given.Github, User("o1")).code);
            Assert.Equal(1004, new PermissionsAdminOAuthBinder().Login(Given.Github, User("o2")).code);
            Assert.Null(SignedIn);
        }

        [Fact]
        public void Binding_LinksOnlyASignedInActiveAdminInAnActiveRole()
        {
            // No signed-in admin yields 2000, an admin in an inactive role yields the same, and
            // neither call writes a row.
            Assert.Equal(2000, new PermissionsAdminOAuthBinder().Binding(Given.Github, User("o1")).code);
            TestSite.Request("/", "", null, Given.Admin(roleActive: false));
            Assert.Equal(2000, new PermissionsAdminOAuthBinder().Binding(Given.Github, User("o1")).code);
            Assert.Equal(0, Given.Count("permissionsadminoauth"));

            var admin = Given.Admin();
            TestSite.Request("/", "", null, admin);
            Assert.True(new PermissionsAdminOAuthBinder().Binding(Given.Github, User("o1", "u1")).success);
            Assert.Equal(1, Given.Count("permissionsadminoauth", $"\"UserID\" = {admin} AND \"OpenID\" = 'o1' AND \"UnionID\" = 'u1' AND \"ThirdPartyType\" = '{Given.Github}'"));
        }
    }
}
