/*
 * Maps the administrator third-party login record to its table and offers static helpers to
 * insert, update, delete and look up those records. ModelCreating sets the table name, key, column
 * limits and defaults, makes platform plus OpenID unique, and ties each row to an admin through
 * UserID. The write helpers hand an entity or a predicate to WriteContext and return its result.
 * GetModelbyId reads through the base class's GetAllList, and GetDataColumn lists the columns used
 * for back-office list binding.
 */
using Lanravia.DAL;
using Lanravia.DBLibrary;
using Lanravia.Models;
using Lanravia.MySystemData;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Lanravia.DAL
{
    /// <summary>
    /// 管理员第三方登录
    /// </summary>
    public class PermissionsAdminOAuthServices : MySystemDataServiceBase<PermissionsAdminOAuth>
    {
        /// <summary>
        /// 初始化表名
        /// </summary>
        public static string TableName()
        {
            // The table name is the lower-cased type name, "permissionsadminoauth". ModelCreating
            // calls this same method, so the mapping and any other caller agree on the name.
            return typeof(PermissionsAdminOAuth).Name.ToLower();
        }
        public override void ModelCreating(DbModelBuilder builder)
        {
            builder.Entity<PermissionsAdminOAuth>().ToTable(TableName());

            builder.Entity<PermissionsAdminOAuth>().HasKey(m => m.ID);  //设置主键
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.ThirdPartyType).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue("");
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.UserID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(0L);
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.OpenID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue("");
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.UnionID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue("");
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.AddTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(StartTime);
            builder.Entity<PermissionsAdminOAuth>().Property(m => m.AddIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(15).HasDefaultValue("");
            // The pair (ThirdPartyType, OpenID) must be unique, so the database rejects a second
            // row for the same platform account. UnionID is not part of this index.
            builder.Entity<PermissionsAdminOAuth>().HasIndex(m => new { m.ThirdPartyType, m.OpenID }).IsUnique();
            // Every row must reference an existing admin through UserID, and deleting that admin
            // deletes its bindings. WithMany() has no argument, so the admin has no collection
            // pointing back to these rows.
            builder.Entity<PermissionsAdminOAuth>().HasRequired(x => x.PermissionsAdmin).WithMany().HasForeignKey(f => f.UserID).WillCascadeOnDelete(true);
        }


        /// <summary>
        /// 获取数据表主体列相关视图类型,bool对应Boolean视图类型;
        /// <para>主要用于后台列表绑定UI;视图类型参考:Views/Shared/DisplayTemplates</para>
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, bool> GetDataColumn()
        {
            // Keys must match the model's property names; ID is the only entry flagged true.
            return new System.Collections.Generic.Dictionary<string, bool>()
            {
                { "ID",true },
                { "ThirdPartyType", false },
                { "UserID",false},
                { "OpenID", false },
                { "UnionID", false },
                { "AddTime",false },
                { "AddIp",false },
            };
        }

        /// <summary>
        /// 插入
        /// </summary>
        public static long Insert(PermissionsAdminOAuth model)
        {
            var isTrue = WriteContext.InsertEntity(model);
            // On success the caller gets the ID held by the model after the insert. On failure it
            // gets -1, so callers test for -1, not 0.
            return isTrue ? model.ID : -1;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public static bool Update(PermissionsAdminOAuth model)
        {
            return WriteContext.UpdateEntity(model);
        }

        /// <summary>
        /// 通过Id删除 
        /// </summary>
        public static bool DeletebyId(long id)
        {
            // The lambda captures id and is passed to WriteContext as an expression, and the bool
            // it returns is passed through unchanged.
            System.Linq.Expressions.Expression<Func<PermissionsAdminOAuth, bool>> del = model => model.ID == id;
            return WriteContext.DeleteEntity(del);
        }
        /// <summary>
        /// 通过Id列表删除
        /// </summary>
        public static bool DeleteList(System.Collections.Generic.IList<long> idlist)
        {
            // idlist is captured in the expression tree, where Contains becomes a set-membership
            // test on ID. An empty list matches no rows.
            System.Linq.Expressions.Expression<Func<PermissionsAdminOAuth, bool>> del = model => idlist.Contains(model.ID);
            return WriteContext.DeleteEntity(del);
        }
        /// <summary >
        /// 通过 用户Id和Id列表  删除
        /// </summary >
        public static bool DeleteList(long userId, System.Collections.Generic.IList<long> idlist)
        {
            // The extra UserID condition limits the delete to rows owned by that admin. IDs in the
            // list that belong to other admins are left in place.
            System.Linq.Expressions.Expression<Func<PermissionsAdminOAuth, bool>> del = model => model.UserID == userId && idlist.Contains(model.ID);
            return WriteContext.DeleteEntity(del);
        }

        /// <summary>
        /// 获取首个Model实体
        /// </summary>
        public static PermissionsAdminOAuth GetModelbyId(long Id)
        {
            // Requests at most one row with this ID, ordered by ID.
            var models = GetAllList(1, m => m.ID == Id, m => m.ID, false);
            // A null or empty result gives null, so an unknown ID returns null instead of
            // throwing.
            return models == null || models.Count <= 0 ? null : models[0];
        }
    }
}
