/*
 * Maps the admin role entity to the permissionsrole table and reads one role by ID. A role has a
 * name, a Status flag and the Menus list. AdminHelper rejects every admin whose role is missing or
 * has Status false, and CheckMenus matches menu names against Menus.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Lanravia.Models;
using Lanravia.MySystemData;

namespace Lanravia.DAL
{
    /// <summary>
    /// 管理员角色 服务类
    /// </summary>
    public class PermissionsRoleServices : MySystemDataServiceBase<PermissionsRole>
    {
        /// <summary>
        /// 初始化表名
        /// </summary>
        public static string TableName()
        {
            return typeof(PermissionsRole).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        public override void ModelCreating(DbModelBuilder builder)
        {
            builder.Entity<PermissionsRole>().ToTable(TableName());
            builder.Entity<PermissionsRole>().HasKey(m => m.ID);
            builder.Entity<PermissionsRole>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<PermissionsRole>().Property(m => m.Name).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            // Status defaults to false, so a role stays disabled until it is enabled.
            builder.Entity<PermissionsRole>().Property(m => m.Status).IsRequired().HasDefaultValue(false);
            // Menu names, comma separated, without a length limit.
            builder.Entity<PermissionsRole>().Property(m => m.Menus).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_LongText);
        }

        /// <summary>
        /// 得到数据模型,没有时返回null
        /// </summary>
        public static PermissionsRole GetModelbyId(long Id)
        {
            IList<PermissionsRole> list = GetAllList(1, model => model.ID == Id, model => model.ID, false);
            // Null is returned for an unknown ID, including a role deleted while admins still
            // point at it.
            return list.Count > 0 ? list[0] : null;
        }
    }
}
