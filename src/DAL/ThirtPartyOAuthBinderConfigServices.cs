/*
 * Maps the ThirtPartyOAuthBinderConfig entity to its table and gives static helpers to insert,
 * update, delete and look it up. ModelCreating tells the model builder the table name, key, column
 * rules and a unique index on BinderType. The static helpers send writes through the shared
 * WriteContext of MySystemDataServiceBase and reads through the inherited GetAllList. The class
 * declares no fields, so each helper works only from its arguments and that shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using Lanravia.Models;
using Lanravia.MySystemData;

namespace Lanravia.DAL
{
    /// <summary>
    /// ThirtPartyOAuthBinderConfig对象 服务类
    /// </summary>
    public class ThirtPartyOAuthBinderConfigServices : MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>
    {

        /// <summary>
        /// Derives the table name by lowercasing the entity type name; for example
        /// ThirtPartyOAuthBinderConfig gives thirtpartyoauthbinderconfig, so renaming the entity
        /// class also changes the table it maps to.
        /// </summary>
        public static string TableName()
        {
            return typeof(ThirtPartyOAuthBinderConfig).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        /// <param name="builder">builder</param>
        public override void ModelCreating(DbModelBuilder builder)
        {

            // Each statement fetches the same entity configuration again and adds one rule to it;
            // together the key, required flags and maximum lengths fix the shape each column must
            // have.
            builder.Entity<ThirtPartyOAuthBinderConfig>().ToTable(TableName());
            builder.Entity<ThirtPartyOAuthBinderConfig>().HasKey(m => m.ID);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.BinderType).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.OAuthBindTypes).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_LongText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.OAuthLoginTypes).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_LongText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.LoginRedirectUrl).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(200).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.BindRedirectUrl).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(200).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.AddTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_DateTime);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.AddIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(15).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.LastTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_DateTime);
            builder.Entity<ThirtPartyOAuthBinderConfig>().Property(m => m.LastIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(15).HasDefaultValue(ColumnType_LimitText);

            // The unique index allows at most one row per BinderType, so the database refuses a
            // second config row that repeats an existing binder type.
            builder.Entity<ThirtPartyOAuthBinderConfig>().HasIndex(m => m.BinderType).IsUnique();
        }

        /// <summary>
        /// 可为搜索字段集合
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, bool> GetDataColumn()
        {
            // Names every mapped column, and the names must match the entity properties exactly;
            // only ID is flagged true, and every other column is flagged false.
            return new Dictionary<string, bool>
                       {
                            {"ID",true},
                            {"BinderType",false},
                            {"OAuthBindTypes",false},
                            {"OAuthLoginTypes",false},
                            {"LoginRedirectUrl",false},
                            {"BindRedirectUrl",false},
                            {"AddTime",false},
                            {"AddIp",false},
                            {"LastTime",false},
                            {"LastIp",false},
                       };
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static long Insert(ThirtPartyOAuthBinderConfig model)
        {
            // The value returned is whatever model.ID holds after InsertEntity reports success; -1
            // is the failure result, so callers must test for it before using the ID.
            if (MySystemDataServiceBase.WriteContext.InsertEntity(model))
            {
                return model.ID;
            }
            return -1;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool Update(ThirtPartyOAuthBinderConfig model)
        {
            return MySystemDataServiceBase.WriteContext.UpdateEntity(model);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeletebyId(long id)
        {
            // Deletes through a predicate on the key, so the entity does not have to be loaded
            // first; the result is the flag DeleteEntity returns.
            return MySystemDataServiceBase.WriteContext.DeleteEntity<ThirtPartyOAuthBinderConfig>(model => model.ID == id);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <returns></returns>
        public static bool DeleteList(IList<long> idlist)
        {
            // idlist.Contains inside the predicate matches each row whose ID appears in the list,
            // so an empty list matches no row.
            return MySystemDataServiceBase.WriteContext.DeleteEntity<ThirtPartyOAuthBinderConfig>(model => idlist.Contains(model.ID));
        }

        /// <summary>
        /// 得到数据模型
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static ThirtPartyOAuthBinderConfig GetModelbyId(long Id)
        {
            // Since ID is the key, this filter matches at most one row; the null and count checks
            // below turn a missing ID into a null result rather than an exception.
            IList<ThirtPartyOAuthBinderConfig> list = GetAllList(1, model => model.ID == Id, model => model.ID, false);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
    }
}
