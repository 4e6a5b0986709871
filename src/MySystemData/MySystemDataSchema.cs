/*
 * Turns the EF6 model that data services declare into PostgreSQL table structure and value
 * conversions. BuildMaps gives one shared DbModelBuilder to every concrete service's
 * ModelCreating, builds a SQL Server 2008 store model without connecting, and translates its
 * entity sets and associations into a TableMap per model type, holding CREATE TABLE, index and
 * foreign-key SQL. Maps is computed lazily once per process. Table() always calls EnsureDatabase
 * first, which creates missing tables in one transaction and then seeds empty tables from a JSON
 * file. ColumnMap converts values between model properties and the database for the read and write
 * context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace Lanravia.MySystemData
{
    /// <summary>
    /// 一张数据表的映射(来自 EF6 存储模型)
    /// </summary>
    public sealed class TableMap
    {
        /// <summary>
        /// The model class, found by matching the EF entity type's simple name to the T of a
        /// MySystemDataServiceBase&lt;T&gt; service.
        /// </summary>
        public Type Type { get; internal set; }
        /// <summary>
        /// Store table name taken from the EF entity set; the seed file's top-level keys and the
        /// existence check match this exact text.
        /// </summary>
        public string Table { get; internal set; }
        /// <summary>
        /// 主键列
        /// </summary>
        public ColumnMap Key { get; internal set; }
        /// <summary>
        /// 主键是否由数据库自增
        /// </summary>
        public bool IsIdentity { get; internal set; }
        /// <summary>
        /// 全部列(列名即属性名)
        /// </summary>
        public List<ColumnMap> Columns { get; } = new List<ColumnMap>();
        /// <summary>
        /// Uses IF NOT EXISTS, but CreateTables only runs it after its own existence check reports
        /// the table missing.
        /// </summary>
        internal string CreateSql { get; set; }
        /// <summary>
        /// Index statements use IF NOT EXISTS, so CreateTables can rerun them for every table on
        /// each pass.
        /// </summary>
        internal List<string> IndexSql { get; } = new List<string>();
        /// <summary>
        /// Foreign-key statements have no IF NOT EXISTS, so CreateTables only runs them for tables
        /// created in the same pass.
        /// </summary>
        internal List<string> ForeignKeySql { get; } = new List<string>();
    }

    /// <summary>
    /// 一列与模型属性的对应
    /// </summary>
    public sealed class ColumnMap
    {
        /// <summary>
        /// Column name equals the store property name, which BuildMaps also uses to look up the CLR
        /// property.
        /// </summary>
        public string Name { get; internal set; }
        /// <summary>
        /// Never null for columns in TableMap.Columns, because BuildMaps only adds a column when
        /// GetProperty found a match.
        /// </summary>
        public PropertyInfo Property { get; internal set; }

        /// <summary>
        /// 模型属性值(枚举按数字写入)
        /// </summary>
        public object GetValue(object model)
        {
            var value = Property.GetValue(model);
            // Enum values become their underlying integer, for example an int-backed enum value 2
            // becomes the int 2, so parameters are sent as numbers.
            return value is System.Enum ? Convert.ChangeType(value, System.Enum.GetUnderlyingType(value.GetType())) : value;
        }

        /// <summary>
        /// 把数据库值写入模型属性,NULL不写
        /// </summary>
        public void SetValue(object model, object value)
        {
            if (value == null || value is DBNull)
            {
                // Skipping NULL leaves whatever the model's constructor set, such as string.Empty
                // from a property initializer.
                return;
            }
            // Nullable<T> properties are unwrapped so a long? property converts to long.
            var type = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
            // Values already of the target type are assigned as is; enum properties are rebuilt
            // from the stored number; anything else goes through Convert.ChangeType with the
            // invariant culture, e.g. an Int32 read into a long property becomes a long.
            Property.SetValue(model, type.IsInstanceOfType(value) ? value
                : type.IsEnum ? System.Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// 数据表结构:由各服务类的 ModelCreating 生成 EF6 模型,首次使用时在 PostgreSQL 中建好缺少的表并写入初始数据
    /// </summary>
    public static class MySystemDataSchema
    {
        /// <summary>
        /// PublicationOnly lets several threads run BuildMaps at the same time on first access, and
        /// all of them get the first result to be published. Each run creates service instances and
        /// calls ModelCreating again.
        /// </summary>
        private static readonly Lazy<Dictionary<Type, TableMap>> Maps = new Lazy<Dictionary<Type, TableMap>>(BuildMaps, LazyThreadSafetyMode.PublicationOnly);
        private static readonly object Sync = new object();
        /// <summary>
        /// Volatile, so the unlocked fast check in EnsureDatabase sees a true set by another thread
        /// only after that thread's table creation and seeding have finished.
        /// </summary>
        private static volatile bool ready;
        /// <summary>
        /// Monitor locks are re-entrant, so a nested call on the thread that holds Sync would pass
        /// the lock; this flag makes that call return at once.
        /// </summary>
        private static bool building;

        /// <summary>
        /// 打开数据库连接(连接字符串 MySystemData)
        /// </summary>
        public static NpgsqlConnection Open()
        {
            // ConfigurationManager returns null for an unknown name, which is turned into a
            // configuration error here.
            var setting = ConfigurationManager.ConnectionStrings["MySystemData"]
                ?? throw new ConfigurationErrorsException("缺少连接字符串 MySystemData");
            var connection = new NpgsqlConnection(setting.ConnectionString);
            // The caller owns the returned open connection and must dispose it; every read and
            // write opens its own.
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 模型类对应的数据表(首次调用时建表)
        /// </summary>
        public static TableMap Table(Type type)
        {
            // Runs before the map lookup so that any query or write first has its tables and seed
            // data in place.
            EnsureDatabase();
            return Maps.Value.TryGetValue(type, out var map) ? map
                : throw new InvalidOperationException(type.FullName + " 没有对应的数据服务类(MySystemDataServiceBase<T>)");
        }

        /// <summary>
        /// 建好缺少的表、索引、外键,再给空表写入初始数据;每个进程只做一次
        /// </summary>
        public static void EnsureDatabase()
        {
            // If an earlier attempt threw, ready is still false, so the next call repeats the
            // whole creation and seeding.
            if (ready)
            {
                return;
            }
            lock (Sync)
            {
                // building: the seed writes through the same data layer on this thread.
                if (ready || building)
                {
                    return;
                }
                // Set inside the lock and cleared in finally, so an exception does not leave later
                // callers returning early.
                building = true;
                try
                {
                    // Tables must exist before Seed inserts rows. Both calls share the one Maps
                    // instance, so they see the same TableMap objects.
                    CreateTables(Maps.Value.Values.ToList());
                    Seed(Maps.Value.Values.ToList());
                    // Set only after both steps succeed, including when no seed file was found.
                    ready = true;
                }
                finally
                {
                    building = false;
                }
            }
        }

        /// <summary>
        /// 标识符加双引号
        /// </summary>
        public static string Quote(string name)
        {
            // Doubles embedded double quotes, e.g. a"b becomes "a""b", so the result is always one
            // identifier.
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Formats a column default as SQL text for a DEFAULT clause. Enum is matched before
        /// IFormattable because enums implement IFormattable and would otherwise print their name.
        /// For example, true becomes TRUE, 3.5 becomes 3.5 in any culture, and it's becomes
        /// 'it''s'.
        /// </summary>
        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case bool b: return b ? "TRUE" : "FALSE";
                // The F format trims trailing zero fractions, so midnight on a date is written
                // with no fractional part.
                case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
                case System.Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case string s: return "'" + s.Replace("'", "''") + "'";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                // Any other type falls back to its ToString text, written as a quoted string.
                default: return Literal(value.ToString());
            }
        }

        private static string ColumnType(EdmProperty property)
        {
            // Type names come from the SQL Server 2008 store model, for example nvarchar or
            // datetime2.
            var type = property.TypeName.ToLowerInvariant();
            if (type.Contains("char") || type.Contains("text"))
            {
                // All char and text variants become text when they are max length, have no
                // MaxLength or are text types. Otherwise they become varchar(n), e.g. nvarchar
                // with MaxLength 50 becomes varchar(50).
                return type.Contains("(max)") || type.Contains("text") || property.IsMaxLength || property.MaxLength == null ? "text" : "varchar(" + property.MaxLength + ")";
            }
            switch (type)
            {
                case "bigint": return "bigint";
                case "int": return "integer";
                case "smallint": case "tinyint": return "smallint";
                case "bit": return "boolean";
                case "datetime": case "datetime2": case "smalldatetime": return "timestamp";
                case "float": return "double precision";
                case "real": return "real";
                case "decimal": case "numeric": case "money": return "numeric";
                case "uniqueidentifier": return "uuid";
                // An unmapped type throws out of BuildMaps, so no table map is built at all.
                default: throw new NotSupportedException("不支持的字段类型 " + property.TypeName);
            }
        }

        private static object Annotation(EdmProperty property, string name)
        {
            // Annotations are matched by the part after the colon in their metadata name, e.g. a
            // name ending in ":DefaultValue". A missing annotation yields null.
            return property.MetadataProperties.FirstOrDefault(m => m.Name.EndsWith(":" + name, StringComparison.Ordinal))?.Value;
        }

        /// <summary>
        /// 调用全部服务类的 ModelCreating,按 SQL Server 2008 生成存储模型(不连接数据库),再转成 PostgreSQL 的表结构
        /// </summary>
        private static Dictionary<Type, TableMap> BuildMaps()
        {
            var builder = new DbModelBuilder();
            var modelTypes = new Dictionary<string, Type>();
            // Each service type needs a parameterless constructor. Distinct stops a type found
            // twice from running ModelCreating twice on the shared builder.
            foreach (var service in AssemblyHelper.GetItemClassTypes(typeof(MySystemDataServiceBase)).Where(t => !t.IsAbstract && !t.ContainsGenericParameters).Distinct())
            {
                ((MySystemDataServiceBase)Activator.CreateInstance(service)).ModelCreating(builder);
                // Walks the base chain to find MySystemDataServiceBase<T>. T is recorded by simple
                // name, so two model types with the same simple name leave only the last one
                // found.
                for (var type = service; type != null; type = type.BaseType)
                {
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MySystemDataServiceBase<>))
                    {
                        modelTypes[type.GetGenericArguments()[0].Name] = type.GetGenericArguments()[0];
                    }
                }
            }
            // The provider info lets EF build the store model without a database connection.
            // ColumnType then translates its SQL Server types.
            var store = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel;

            var maps = new Dictionary<Type, TableMap>();
            foreach (var set in store.Container.EntitySets)
            {
                if (!modelTypes.TryGetValue(set.ElementType.Name, out var type))
                {
                    // Entity sets with no matching service T get no TableMap, so they get no table
                    // or seeding here.
                    continue;
                }
                var map = new TableMap { Type = type, Table = set.Table };
                var definitions = new List<string>();
                var indexes = new List<Tuple<IndexAttribute, string>>();
                foreach (var property in set.ElementType.Properties)
                {
                    var column = new ColumnMap { Name = property.Name, Property = type.GetProperty(property.Name) };
                    if (column.Property != null)
                    {
                        map.Columns.Add(column);
                    }
                    // Every store property gets a column definition, even one with no CLR
                    // property; such a column is created but never read or written.
                    var definition = Quote(property.Name) + " " + ColumnType(property);
                    if (set.ElementType.KeyProperties.Contains(property))
                    {
                        map.Key = column;
                        map.IsIdentity = property.StoreGeneratedPattern == StoreGeneratedPattern.Identity;
                        // BY DEFAULT still accepts explicit key values, but Insert leaves the key
                        // out for identity tables so the database assigns it.
                        definition += map.IsIdentity ? " GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY" : " PRIMARY KEY";
                    }
                    else
                    {
                        // NOT NULL and DEFAULT apply only to non-key columns, because the key
                        // already has PRIMARY KEY.
                        definition += property.Nullable ? "" : " NOT NULL";
                        var defaultValue = Annotation(property, MySystemDataServiceInit.DefaultValueAnnotation);
                        definition += defaultValue == null ? "" : " DEFAULT " + Literal(defaultValue);
                    }
                    definitions.Add(definition);
                    // One column can belong to several indexes, so each IndexAttribute is recorded
                    // with the column's name.
                    if (Annotation(property, IndexAnnotation.AnnotationName) is IndexAnnotation index)
                    {
                        indexes.AddRange(index.Indexes.Select(x => Tuple.Create(x, property.Name)));
                    }
                }
                map.CreateSql = "CREATE TABLE IF NOT EXISTS " + Quote(map.Table) + " (" + string.Join(", ", definitions) + ")";
                // Unnamed index entries are grouped by column name, so each one becomes a
                // single-column index. Named entries with the same Name become one composite
                // index.
                foreach (var index in indexes.GroupBy(x => x.Item1.Name ?? x.Item2))
                {
                    // Columns are ordered by IndexAttribute.Order, and the index name is built
                    // from them rather than from the attribute name. For example, UserName (Order
                    // 1) and Status (Order 2) on table T give IX_T_UserName_Status.
                    var columns = index.OrderBy(x => x.Item1.Order).Select(x => x.Item2).ToList();
                    // The index is UNIQUE when any entry in the group is marked unique.
                    map.IndexSql.Add("CREATE " + (index.Any(x => x.Item1.IsUnique) ? "UNIQUE " : "") + "INDEX IF NOT EXISTS "
                        + Quote("IX_" + map.Table + "_" + string.Join("_", columns)) + " ON " + Quote(map.Table)
                        + " (" + string.Join(", ", columns.Select(Quote)) + ")");
                }
                maps[type] = map;
            }

            foreach (var set in store.Container.AssociationSets)
            {
                var constraint = set.ElementType.Constraint;
                // The FromRole end is the referenced (principal) table; the ToRole end holds the
                // foreign-key columns.
                var principal = set.AssociationSetEnds[constraint.FromRole.Name].EntitySet.Table;
                // A dependent table with no TableMap gives null, and no constraint is recorded for
                // that association.
                var dependent = maps.Values.FirstOrDefault(m => m.Table == set.AssociationSetEnds[constraint.ToRole.Name].EntitySet.Table);
                var columns = constraint.ToProperties.Select(p => p.Name).ToList();
                // The constraint name is FK_, the dependent table and its column names; e.g. a
                // PermissionsRoleID column on table A gives FK_A_PermissionsRoleID.
                dependent?.ForeignKeySql.Add("ALTER TABLE " + Quote(dependent.Table) + " ADD CONSTRAINT " + Quote("FK_" + dependent.Table + "_" + string.Join("_", columns))
                    + " FOREIGN KEY (" + string.Join(", ", columns.Select(Quote)) + ") REFERENCES " + Quote(principal)
                    + " (" + string.Join(", ", constraint.FromProperties.Select(p => Quote(p.Name))) + ")"
                    + (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
            }
            return maps;
        }

        private static void Execute(NpgsqlConnection connection, string sql)
        {
            // Commands are created on the same connection as the open transaction in CreateTables,
            // so their statements run inside that transaction.
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 先建全部表,再建索引和新表的外键;在一个事务里完成
        /// </summary>
        private static void CreateTables(IList<TableMap> maps)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                var created = new List<TableMap>();
                foreach (var map in maps)
                {
                    // Looks only in the current schema and compares names exactly, matching the
                    // quoted, case-sensitive names used in CreateSql.
                    using (var command = new NpgsqlCommand("SELECT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = @table)", connection))
                    {
                        command.Parameters.AddWithValue("table", map.Table);
                        if (!(bool)command.ExecuteScalar())
                        {
                            Execute(connection, map.CreateSql);
                            created.Add(map);
                        }
                    }
                }
                // Runs after every CREATE TABLE, so foreign keys can reference tables whatever
                // their order in maps.
                foreach (var sql in maps.SelectMany(m => m.IndexSql).Concat(created.SelectMany(m => m.ForeignKeySql)))
                {
                    Execute(connection, sql);
                }
                // If any statement throws first, the transaction is disposed without commit, so
                // none of this pass's tables, indexes or keys are kept.
                transaction.Commit();
            }
        }

        /// <summary>
        /// 初始数据文件 App_Data/seed.json:网站根目录下,或程序目录及其上级目录(含 src/App_Data)
        /// </summary>
        private static string SeedFile()
        {
            // Paths are checked in the order listed: the hosted site's App_Data, then each
            // directory from the application base and the assembly folder up to the root. Each
            // level offers App_Data/seed.json and src/App_Data/seed.json. For example, /app/bin
            // gives /app/bin/App_Data, /app/bin/src/App_Data, /app/App_Data and so on.
            var candidates = new List<string>();
            if (System.Web.Hosting.HostingEnvironment.IsHosted)
            {
                candidates.Add(System.Web.Hosting.HostingEnvironment.MapPath("~/App_Data/seed.json"));
            }
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(MySystemDataSchema).Assembly.Location) })
            {
                for (var directory = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); directory != null; directory = directory.Parent)
                {
                    candidates.Add(Path.Combine(directory.FullName, "App_Data", "seed.json"));
                    candidates.Add(Path.Combine(directory.FullName, "src", "App_Data", "seed.json"));
                }
            }
            // The first existing file wins; with no match the result is null.
            return candidates.FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// 初始数据:{"表名":[行,...]},只写入还没有数据的表
        /// </summary>
        private static void Seed(IList<TableMap> maps)
        {
            var file = SeedFile();
            if (file == null)
            {
                // With no seed file, nothing is inserted and EnsureDatabase still marks the
                // database ready.
                return;
            }
            foreach (var table in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                // Keys with no table of that exact name are skipped.
                var map = maps.FirstOrDefault(m => m.Table == table.Name);
                // A table with any row is skipped as a whole, so a table that was partly seeded
                // before is not completed later.
                if (map == null || HasRows(map))
                {
                    continue;
                }
                foreach (var row in table.Value.Children<JObject>())
                {
                    // Json.NET builds the model from the row. For identity tables any ID in the
                    // JSON is not written, and the database-generated key is set on the model
                    // instead. A rejected row only returns false here.
                    MySystemDataWriteContext.Insert(map, row.ToObject(map.Type));
                }
            }
        }

        private static bool HasRows(TableMap map)
        {
            // Opens its own connection, separate from the CreateTables transaction that has
            // already committed.
            using (var connection = Open())
            using (var command = new NpgsqlCommand("SELECT EXISTS (SELECT 1 FROM " + Quote(map.Table) + ")", connection))
            {
                return (bool)command.ExecuteScalar();
            }
        }
    }
}
