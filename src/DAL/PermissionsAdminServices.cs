/*
 * Maps the admin entity to its table and reads one admin by ID. ModelCreating names the table
 * after the lowercased type name, permissionsadmin, keys it on ID, limits UserName and Name to 50
 * characters and keeps PermissionsRole out of the columns. GetModelbyId queries GetAllList by ID
 * and returns the first row, or null when there is none.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Lanravia.Models;
using Lanravia.MySystemData;

namespace Lanravia.DAL
{
    /// <summary>
    /// 管理员 服务类
    /// </summary>
    public class PermissionsAdminServices : MySystemDataServiceBase<PermissionsAdmin>
    {
        /// <summary>
        /// 初始化表名
        /// </summary>
        public static string TableName()
        {
            return typeof(PermissionsAdmin).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        public override void ModelCreating(DbModelBuilder builder)
        {
            builder.Entity<PermissionsAdmin>().ToTable(TableName());
            builder.Entity<PermissionsAdmin>().HasKey(m => m.ID);
            builder.Entity<PermissionsAdmin>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<PermissionsAdmin>().Property(m => m.UserName).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<PermissionsAdmin>().Property(m => m.Name).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<PermissionsAdmin>().Property(m => m.Status).IsRequired().HasDefaultValue(false);
            // PermissionsRoleID is the link PermissionsAdminManager follows to load the role.
            builder.Entity<PermissionsAdmin>().Property(m => m.PermissionsRoleID).IsRequired().HasDefaultValue(0L);
            // The role is read separately (PermissionsAdminManager.GetModelbyId), so it is no column.
            builder.Entity<PermissionsAdmin>().Ignore(m => m.PermissionsRole);
            // The unique index ties each login name to one admin; saving a second admin with a
            // UserName already in use fails in the database.
            builder.Entity<PermissionsAdmin>().HasIndex(m => m.UserName).IsUnique();
        }

        /// <summary>
        /// 得到数据模型,没有时返回null
        /// </summary>
        public static PermissionsAdmin GetModelbyId(long Id)
        {
            IList<PermissionsAdmin> list = GetAllList(1, model => model.ID == Id, model => model.ID, false);
            // An ID with no row gives null, which AdminHelper.Check reports as code 1001.
            return list.Count > 0 ? list[0] : null;
        }
    }
}
