/*
 * Maps the ThirtPartyOAuthConfig entity, one set of client credentials and display settings per
 * third-party type, to its table and gives static helpers to insert, update, delete and look it
 * up. ModelCreating tells the model builder the table name, key, column lengths and a unique index
 * on ThirdPartyType. The static write helpers go through the shared WriteContext of
 * MySystemDataServiceBase, and the single-row lookup goes through the inherited GetAllList. The
 * class declares no fields, so each call depends only on its arguments and that shared context.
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
/// ThirtPartyOAuthConfig对象 服务类
/// </summary>
public class ThirtPartyOAuthConfigServices : MySystemDataServiceBase<ThirtPartyOAuthConfig>
{

        /// <summary>
        /// Lowercases the entity type name to get the table name; for example ThirtPartyOAuthConfig
        /// gives thirtpartyoauthconfig, so renaming the class moves the mapping to a different
        /// table.
        /// </summary>
        public static string TableName()
        {
            return typeof(ThirtPartyOAuthConfig).Name.ToLower();
        }

        /// <summary>
        /// 数据表结构
        /// </summary>
        /// <param name="builder">builder</param>
        public override void ModelCreating(DbModelBuilder builder)
        {

            // Each statement reopens the same entity configuration and adds one rule; the rules
            // below mark every column required and cap the text lengths, so longer values will not
            // fit the column.
            builder.Entity<ThirtPartyOAuthConfig>().ToTable(TableName());
            builder.Entity<ThirtPartyOAuthConfig>().HasKey(m => m.ID);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.ID).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired();
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.ThirdPartyType).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            // Name is capped at 20 characters and Icon at 50, far shorter than the credential
            // columns, so longer display text will not fit.
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.Name).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(20).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.Icon).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(50).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.ClientId).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.ClientSecret).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            // AlipayPublicKey and StackOverflowKey get 500 characters, while ClientId,
            // ClientSecret, UnionId, AgentId and Scope get 100.
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.AlipayPublicKey).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(500).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.UnionId).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.StackOverflowKey).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(500).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.AgentId).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.Scope).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(100).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.AddTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_DateTime);
            // A maximum of 15 characters fits the longest dotted IPv4 text, such as
            // 255.255.255.255.
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.AddIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(15).HasDefaultValue(ColumnType_LimitText);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.LastTime).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasDefaultValue(ColumnType_DateTime);
            builder.Entity<ThirtPartyOAuthConfig>().Property(m => m.LastIp).IsUnicode(MyDataHelperAbstract.IsUnicode).IsRequired().HasMaxLength(15).HasDefaultValue(ColumnType_LimitText);

            // The unique index keeps at most one row per ThirdPartyType, so a lookup by type can
            // find only one match, and a second row for the same type is refused by the database.
            builder.Entity<ThirtPartyOAuthConfig>().HasIndex(m => m.ThirdPartyType).IsUnique();
        }

        /// <summary>
        /// 可为搜索字段集合
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, bool> GetDataColumn()
        {
            // Names every mapped column, and the names must match the entity properties exactly;
            // only ID is flagged true, and all the rest are false.
            return new Dictionary<string, bool>
                       {
                            {"ID",true},
                            {"ThirdPartyType",false},
                            {"Name",false},
                            {"Icon",false},
                            {"ClientId",false},
                            {"ClientSecret",false},
                            {"AlipayPublicKey",false},
                            {"UnionId",false},
                            {"StackOverflowKey",false},
                            {"AgentId",false},
                            {"Scope",false},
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
        public static long Insert(ThirtPartyOAuthConfig model)
        {
            // The ID returned is whatever model.ID holds after InsertEntity reports success; -1
            // marks failure, and that includes a row refused by the unique index on
            // ThirdPartyType.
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
        public static bool Update(ThirtPartyOAuthConfig model)
        {
            // Passes the whole entity to UpdateEntity and returns its success flag unchanged.
            return MySystemDataServiceBase.WriteContext.UpdateEntity(model);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeletebyId(long id)
        {
            // Deletes by a predicate on the key, so the row does not have to be loaded first.
            return MySystemDataServiceBase.WriteContext.DeleteEntity<ThirtPartyOAuthConfig>(model => model.ID == id);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <returns></returns>
        public static bool DeleteList(IList<long> idlist)
        {
            // idlist.Contains inside the predicate matches each row whose ID is in the list, so an
            // empty list deletes nothing.
            return MySystemDataServiceBase.WriteContext.DeleteEntity<ThirtPartyOAuthConfig>(model => idlist.Contains(model.ID));
        }

        /// <summary>
        /// 得到数据模型
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static ThirtPartyOAuthConfig GetModelbyId(long Id)
        {
            // ID is the key, so at most one row can match; the list is taken in the form
            // GetAllList returns.
            IList<ThirtPartyOAuthConfig> list = GetAllList(1, model => model.ID == Id, model => model.ID, false);
            // Guards against both a null list and an empty one, so an unknown ID gives null and
            // not an index error.
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
}
}
