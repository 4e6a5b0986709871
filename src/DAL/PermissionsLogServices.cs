/*
 * Maps the operation log entity to the permissionslog table and inserts log rows. A row stores the
 * enum value and name, a display name, the admin's ID, login name and name, the message, the time
 * and the client IP. Insert reports failure as -1, so PermissionsLogManager can tell it apart from
 * a real ID.
 */
using System.Data.Entity;
using Lanravia.Models;
using Lanravia.MySystemData;

namespace Lanravia.DAL
{
    /// <summary>
    /// 管理员操作日志 服务类
    /// </summary>
    public class PermissionsLogServices : MySystemDataServiceBase<PermissionsLog>
    {
        /// <summary>
        /// 初始化表名
        /// </summary>
        public static string TableName()
        {
            return typeof(PermissionsLog).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        public override void ModelCreating(DbModelBuilder builder)
        {
            builder.Entity<PermissionsLog>().ToTable(TableName());
            builder.Entity<PermissionsLog>().HasKey(m => m.ID);
            builder.Entity<PermissionsLog>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<PermissionsLog>().Property(m => m.LogType).IsRequired().HasDefaultValue(0);
            // LogKey and LogName hold up to 100 characters and receive the enum name and the
            // registered display name from PermissionsLogManager.Insert.
            builder.Entity<PermissionsLog>().Property(m => m.LogKey).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<PermissionsLog>().Property(m => m.LogName).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            // No foreign key: the log outlives a deleted admin.
            builder.Entity<PermissionsLog>().Property(m => m.UserID).IsRequired().HasDefaultValue(0L);
            // UserName and Name are copies taken at logging time, so renaming an admin later does
            // not change old rows.
            builder.Entity<PermissionsLog>().Property(m => m.UserName).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<PermissionsLog>().Property(m => m.Name).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            // Message has no length limit, unlike the other text columns.
            builder.Entity<PermissionsLog>().Property(m => m.Message).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_LongText);
            builder.Entity<PermissionsLog>().Property(m => m.AddTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_DateTime);
            // Wide enough for an IPv6 address.
            builder.Entity<PermissionsLog>().Property(m => m.AddIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
        }

        /// <summary>
        /// 添加,失败时返回-1
        /// </summary>
        public static long Insert(PermissionsLog model)
        {
            // The ID is read from the model after InsertEntity succeeds; a false result gives -1.
            return WriteContext.InsertEntity(model) ? model.ID : -1;
        }
    }
}
