using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Lanravia;
using Lanravia.BLL;
using Npgsql;

namespace Security.Tests
{
    /// <summary>
    /// A request context for the site's code outside a web server: a POST (or GET) to a path, with
    /// form fields and query string, optionally with a signed-in admin; and a clean database.
    /// </summary>
    public static class TestSite
    {
        static TestSite()
        {
            // The site's configuration is the web configuration, which has no Web.config outside a
            // web server: the tests' connection string is added to it.
            var connectionString = ConfigurationManager.ConnectionStrings["MySystemData"];
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            Request("/");
            var settings = ConfigurationManager.ConnectionStrings;
            if (settings["MySystemData"] == null)
            {
                typeof(ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
                settings.Add(new ConnectionStringSettings("MySystemData", connectionString.ConnectionString));
            }
        }

        /// <summary>Starts a request; adminId > 0 makes that admin the signed-in one.</summary>
        public static HttpContext Request(string path, string query = "", string form = null, long adminId = 0)
        {
            var context = new HttpContext(new WorkerRequest(path.TrimStart('/'), query, form));
            HttpContext.Current = context;
            if (adminId > 0)
            {
                AdminHelper.SetPrincipal(PermissionsAdminManager.GetModelbyId(adminId), "Forms");
            }
            return context;
        }

        /// <summary>Empties this part's tables (the seeded site, role and admin stay) and the cache.</summary>
        public static void ResetData()
        {
            Request("/");
            PermissionsAdminManager.GetModelbyId(1);
            Sql("TRUNCATE thirtpartyoauthconfig, thirtpartyoauthbinderconfig, permissionsadminoauth, permissionslog RESTART IDENTITY;"
                + "DELETE FROM permissionsadmin WHERE \"ID\" > 1; DELETE FROM permissionsrole WHERE \"ID\" > 1;");
            CacheHelper.RemoveStart("");
        }

        public static object Sql(string sql, params (string name, object value)[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MySystemData"].ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                foreach (var p in parameters)
                {
                    command.Parameters.AddWithValue(p.name, p.value);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly bool post;

            public WorkerRequest(string page, string query, string form)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, page, query, new StringWriter())
            {
                post = form != null;
                body = Encoding.UTF8.GetBytes(form ?? "");
            }

            public override string GetHttpVerbName() => post ? "POST" : "GET";

            public override string GetKnownRequestHeader(int index)
            {
                switch (index)
                {
                    case HeaderContentType: return post ? "application/x-www-form-urlencoded" : null;
                    case HeaderContentLength: return body.Length.ToString();
                    case HeaderHost: return "127.0.0.1:8080";
                    default: return base.GetKnownRequestHeader(index);
                }
            }

            public override byte[] GetPreloadedEntityBody() => body;

            public override bool IsEntireEntityBodyIsPreloaded() => true;

            public override string GetServerName() => "127.0.0.1";

            public override int GetLocalPort() => 8080;

            public override string GetRemoteAddress() => "127.0.0.1";

            public override string MapPath(string path) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (path ?? "").TrimStart('/'));
        }
    }
}
