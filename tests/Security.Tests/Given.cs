/*
 * Arranges test data with parameterised SQL through TestSite, and calls controllers and the binder
 * after setting up the request they read, passing the signed-in admin id along. Id runs a scalar
 * query and converts the result to a long, and Count, Config, Link and Admin all build on it. The
 * assembly attribute stops xUnit from running tests in parallel, because every test resets and
 * writes the same database and request state.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Come.CollectiveOAuth.Models;
using Lanravia;
using Lanravia.Controllers;
using Lanravia.ThirdPartyOAuth;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>Rows written with SQL and calls made the way the site makes them.</summary>
    public static class Given
    {
        public const string Binder = "PermissionsAdminOAuthBinder";
        public const string Github = "CollectiveOAuth_GITHUB";
        public const string QQ = "CollectiveOAuth_QQ";

        public static long Id(string sql, params (string, object)[] p) => Convert.ToInt64(TestSite.Sql(sql, p));

        /// <summary>
        /// where is pasted into the SQL text rather than bound as a parameter; the default TRUE
        /// counts every row.
        /// </summary>
        public static long Count(string table, string where = "TRUE") => Id($"SELECT count(*) FROM {table} WHERE {where}");

        public static long Config(string type = Github, string name = "Github", string scope = "user") => Id(
            "INSERT INTO thirtpartyoauthconfig (\"ThirdPartyType\",\"Name\",\"ClientId\",\"ClientSecret\",\"Scope\") VALUES (@t,@n,'cid','secret',@s) RETURNING \"ID\"",
            ("t", type), ("n", name), ("s", scope));

        /// <summary>
        /// The redirect addresses are fixed to /login-ok and /bind-ok, which the binder tests
        /// expect after a login or a bind.
        /// </summary>
        public static void BinderConfig(string bindTypes, string loginTypes) => TestSite.Sql(
            "INSERT INTO thirtpartyoauthbinderconfig (\"BinderType\",\"OAuthBindTypes\",\"OAuthLoginTypes\",\"LoginRedirectUrl\",\"BindRedirectUrl\") VALUES (@b,@bt,@lt,'/login-ok','/bind-ok')",
            ("b", Binder), ("bt", bindTypes), ("lt", loginTypes));

        /// <summary>Open id that the stand-in provider gives for a code.</summary>
        public static string OpenId(string code)
        {
            using (var sha = SHA256.Create())
            {
                // Returns the lowercase hex of the SHA-256 hash of the UTF-8 code, 64 characters
                // once the dashes are removed; the callback test links admin 1 to this value for
                // code alice.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(code))).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// unionId defaults to empty, and AddTime is the local time of the call.
        /// </summary>
        public static long Link(long adminId, string openId, string type = Github, string unionId = "") => Id(
            "INSERT INTO permissionsadminoauth (\"ThirdPartyType\",\"UserID\",\"OpenID\",\"UnionID\",\"AddTime\") VALUES (@t,@u,@o,@n,@a) RETURNING \"ID\"",
            ("t", type), ("u", adminId), ("o", openId), ("n", unionId), ("a", DateTime.Now));

        /// <summary>A new admin in a new role.</summary>
        public static long Admin(string menus = "", bool active = true, bool roleActive = true)
        {
            // Each admin gets its own role, so role status and menus can differ from one admin to
            // the next.
            var role = Id("INSERT INTO permissionsrole (\"Name\",\"Status\",\"Menus\") VALUES ('role',@s,@m) RETURNING \"ID\"", ("s", roleActive), ("m", menus));
            // A fresh GUID gives each admin a distinct user name.
            return Id("INSERT INTO permissionsadmin (\"UserName\",\"Name\",\"Status\",\"PermissionsRoleID\") VALUES (@u,'second',@s,@r) RETURNING \"ID\"",
                ("u", Guid.NewGuid().ToString("N")), ("s", active), ("r", role));
        }

        public static ResultModel Api(Func<ThirdPartyOAuth_ApiManagerController, ResultModel> action, string form = "", long adminId = 1)
        {
            // The form string becomes the request form, and admin 1 is the default signed-in
            // admin.
            TestSite.Request("/api/1/ThirdPartyOAuth_ApiManager/Action", "", form, adminId);
            return action(new ThirdPartyOAuth_ApiManagerController());
        }

        /// <summary>The page's grid or form HTML and its script.</summary>
        public static string Page(Func<ThirdPartyOAuth_ManagerController, ActionResult> action, string query = "", long adminId = 1)
        {
            TestSite.Request("/1/ThirdPartyOAuth_Manager/Action", query, null, adminId);
            var model = (ManagerPageModel)((ViewResult)action(new ThirdPartyOAuth_ManagerController())).Model;
            // A list page's model carries Content; any other model is cast to AddModel, and that
            // cast throws when the model is neither.
            return ((model as ListModel)?.Content ?? ((AddModel)model).FormItemList).ToHtmlString() + model.ScriptCss.ToHtmlString();
        }

        public static JArray Rows(ResultModel result) => (JArray)JObject.FromObject(result.content)["rows"];

        /// <summary>Starts the provider sign-in and returns the consent address.</summary>
        public static string Authorize(string type = Github, string binder = Binder)
        {
            TestSite.Request($"/oauth/{type}/authorization/{binder}");
            // The result is cast to RedirectResult, and its Url carries the state query parameter
            // that State reads.
            return ((RedirectResult)new OAuth2Controller().Authorization(type, binder)).Url;
        }

        public static string State(string url) => HttpUtility.ParseQueryString(new Uri(url).Query)["state"];

        public static ActionResult Callback(string code, string state, string type = Github, string binder = Binder, long adminId = 0)
        {
            // The code and state go both into the query string and into the AuthCallback handed to
            // Callback.
            TestSite.Request($"/oauth/{type}/callback/{binder}", $"code={code}&state={state}", null, adminId);
            return new OAuth2Controller().Callback(type, new AuthCallback { code = code, state = state }, binder);
        }

        /// <summary>
        /// Throws InvalidCastException when the result is a redirect or anything other than a
        /// ContentResult.
        /// </summary>
        public static string Text(ActionResult result) => ((ContentResult)result).Content;
    }
}
