/*
 * Maps the site entity to the webinfo table and reads one site by ID for WebInfoManager, which
 * caches the result. A site has a name, a language code of up to 20 characters and a Status flag
 * that Check404 tests.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Lanravia.Models;
using Lanravia.MySystemData;

namespace Lanravia.DAL
{
    /// <summary>
    /// 站点 服务类
    /// </summary>
    public class WebInfoServices : MySystemDataServiceBase<WebInfo>
    {
        /// <summary>
        /// 初始化表名
        /// </summary>
        public static string TableName()
        {
            return typeof(WebInfo).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        public override void ModelCreating(DbModelBuilder builder)
        {
            builder.Entity<WebInfo>().ToTable(TableName());
            builder.Entity<WebInfo>().HasKey(m => m.ID);
            builder.Entity<WebInfo>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<WebInfo>().Property(m => m.Name).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<WebInfo>().Property(m => m.Language).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(20).HasDefaultValue(ColumnType_LimitText);
            // Status defaults to false, so a new site shows as 404 until it is enabled.
            builder.Entity<WebInfo>().Property(m => m.Status).IsRequired().HasDefaultValue(false);
            // The translation maps are not stored in this table.
            builder.Entity<WebInfo>().Ignore(m => m.ListSearchTranslate);
            builder.Entity<WebInfo>().Ignore(m => m.ListButtonTranslate);
            builder.Entity<WebInfo>().Ignore(m => m.ListGridTranslate);
            builder.Entity<WebInfo>().Ignore(m => m.AlertTranslate);
            builder.Entity<WebInfo>().Ignore(m => m.AddEditTranslate);
        }

        /// <summary>
        /// 得到数据模型,没有时返回null
        /// </summary>
        public static WebInfo GetModelbyId(long Id)
        {
            IList<WebInfo> list = GetAllList(1, model => model.ID == Id, model => model.ID, false);
            // Null for an unknown ID; WebInfoManager then caches nothing and Check404 returns
            // false.
            return list.Count > 0 ? list[0] : null;
        }
    }
}
