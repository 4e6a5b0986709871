/*
 * Calls the service layer directly to check what the database enforces and how the generic reads
 * page, count, filter and order rows. Inserts that break a constraint come back as -1 rather than
 * throwing. Rows are arranged through the services or through Given's SQL helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lanravia.DAL;
using Lanravia.Models;
using Lanravia.MySystemData;
using Xunit;

namespace Security.Tests
{
    /// <summary>The schema's constraints and the reads' paging and ordering.</summary>
    public class DataTests
    {
        public DataTests()
        {
            TestSite.ResetData();
            TestSite.Request("/");
        }

        [Fact]
        public void Schema_RefusesDuplicatesAndOverlongValues_AndDeletesAnAdminsLinksWithIt()
        {
            var config = new ThirtPartyOAuthConfig { ThirdPartyType = Given.Github, Name = "Github" };
            Assert.True(ThirtPartyOAuthConfigServices.Insert(config) > 0);
            // Inserting the same platform type again returns -1, as does a Name of 21 characters.
            Assert.Equal(-1, ThirtPartyOAuthConfigServices.Insert(config));
            Assert.Equal(-1, ThirtPartyOAuthConfigServices.Insert(new ThirtPartyOAuthConfig { ThirdPartyType = Given.QQ, Name = new string('x', 21) }));
            var binder = new ThirtPartyOAuthBinderConfig { BinderType = Given.Binder };
            Assert.True(ThirtPartyOAuthBinderConfigServices.Insert(binder) > 0);
            Assert.Equal(-1, ThirtPartyOAuthBinderConfigServices.Insert(binder));
            var link = new PermissionsAdminOAuth { ThirdPartyType = Given.Github, UserID = 1, OpenID = "o" };
            Assert.True(PermissionsAdminOAuthServices.Insert(link) > 0);
            Assert.Equal(-1, PermissionsAdminOAuthServices.Insert(link));
            // A link whose UserID has no admin row is refused too.
            Assert.Equal(-1, PermissionsAdminOAuthServices.Insert(new PermissionsAdminOAuth { ThirdPartyType = Given.Github, UserID = 999, OpenID = "p" }));

            var admin = Given.Admin();
            Given.Link(admin, "a");
            // Deleting the admin with raw SQL also removes its link "a", so the one row left is
            // the link to admin 1 inserted above.
            TestSite.Sql($"DELETE FROM permissionsadmin WHERE \"ID\" = {admin}");
            Assert.Equal(1, Given.Count("permissionsadminoauth"));
        }

        [Fact]
        public void GetAllList_FiltersCountsPagesAndOrders()
        {
            foreach (var (name, scope) in new[] { ("c", "y"), ("a", "x"), ("e", "y"), ("b", "x"), ("d", "y") })
            {
                // Each type gets a prefix plus the name because a ThirdPartyType may appear only
                // once.
                Given.Config("T" + name, name, scope);
            }
            string Names(IEnumerable<ThirtPartyOAuthConfig> list) => string.Concat(list.Select(x => x.Name));
            // With Scope ascending, then Name descending, the five rows sort as b, a, e, d, c.
            var byScopeThenNameDesc = new Dictionary<Expression<Func<ThirtPartyOAuthConfig, object>>, bool> { { m => m.Scope, false }, { m => m.Name, true } };

            // Arguments 2 and 2 return the third and fourth sorted rows, e and d, while count
            // reports all 5 rows.
            Assert.Equal("ed", Names(MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(2, 2, out long count, byScopeThenNameDesc)));
            Assert.Equal(5, count);
            // A second argument of 0 returns the first two, b and a.
            Assert.Equal("ba", Names(MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(2, 0, out count, byScopeThenNameDesc)));
            // Filtered to scope y and sorted by Name descending, the rows are e, d, c; arguments 1
            // and 2 return the second of them, d, and count is the 3 that match.
            Assert.Equal("d", Names(MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(1, 2, out count, m => m.Name, true, m => m.Scope == "y")));
            Assert.Equal(3, count);
            // With no ordering given, the first three come back in insertion order: c, a, e.
            Assert.Equal("cae", Names(MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(3)));
            Assert.Equal("ab", Names(MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(0, m => m.Scope == "x", m => m.Name)));
            Assert.Equal(2, MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetCount(m => m.Scope == "x"));
        }
    }
}
