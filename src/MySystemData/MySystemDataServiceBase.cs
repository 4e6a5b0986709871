/*
 * Gives data services a shared write context, column default values and an in-memory query layer
 * over PostgreSQL. Every query for T loads the whole table through MySystemDataWriteContext.Read,
 * ordered by key, and then filters, sorts and pages it with compiled expressions in memory.
 * Queries and writes all reach their TableMap through MySystemDataSchema.Table, so tables are
 * created and seeded before first use. Writes build parameterized INSERT, UPDATE and DELETE
 * statements from the map's column list, open a fresh connection for each operation, and report
 * PostgreSQL errors as a false result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Npgsql;

namespace Lanravia.MySystemData
{
    /// <summary>
    /// 数据服务基类:写入上下文和字段默认值
    /// </summary>
    public abstract class MySystemDataServiceBase
    {
        /// <summary>
        /// 写入上下文(添加、修改、删除)
        /// </summary>
        public static MySystemDataWriteContext WriteContext { get; } = new MySystemDataWriteContext();

        /// <summary>
        /// 时间字段的默认值
        /// </summary>
        public static DateTime StartTime => TimeHelper.SqlDateTimeMin;

        /// <summary>
        /// 限长文本字段的默认值
        /// </summary>
        public static string ColumnType_LimitText => "";

        /// <summary>
        /// 长文本字段的默认值
        /// </summary>
        public static string ColumnType_LongText => "";

        /// <summary>
        /// 时间字段的默认值
        /// </summary>
        public static DateTime ColumnType_DateTime => StartTime;

        /// <summary>
        /// 数据表结构
        /// </summary>
        public abstract void ModelCreating(DbModelBuilder builder);

        /// <summary>
        /// 服务类里直接写 MyDataHelperAbstract.IsUnicode 时(不论是否引用了 Lanravia.DBLibrary)都指向同一设置
        /// </summary>
        public abstract class MyDataHelperAbstract : DBLibrary.MyDataHelperAbstract { }
    }

    /// <summary>
    /// 数据服务基类:查询(读出全部行,在内存中按表达式筛选、排序、分页)
    /// </summary>
    public abstract class MySystemDataServiceBase<T> : MySystemDataServiceBase where T : class, new()
    {
        /// <summary>
        /// A null order becomes a null sequence, so Sort keeps the rows in the key order Read
        /// returned.
        /// </summary>
        private static IEnumerable<KeyValuePair<Expression<Func<T, object>>, bool>> Orders(Expression<Func<T, object>> linqOrder, bool isDesc)
        {
            return linqOrder == null ? null : new[] { new KeyValuePair<Expression<Func<T, object>>, bool>(linqOrder, isDesc) };
        }

        private static List<T> Query(Expression<Func<T, bool>> linqWhere)
        {
            // Each call reads every row of the table and compiles the filter again, so the cost
            // grows with table size, not with result size.
            var rows = MySystemDataWriteContext.Read(MySystemDataSchema.Table(typeof(T))).Cast<T>();
            return (linqWhere == null ? rows : rows.Where(linqWhere.Compile())).ToList();
        }

        /// <summary>
        /// 依次排序,第一个为主排序;没有排序条件时保持读出的ID升序
        /// </summary>
        private static IEnumerable<T> Sort(IEnumerable<T> rows, IEnumerable<KeyValuePair<Expression<Func<T, object>>, bool>> orders)
        {
            IOrderedEnumerable<T> sorted = null;
            // Entries with a null expression are skipped. A null or empty order list leaves the
            // rows unsorted.
            foreach (var order in (orders ?? Enumerable.Empty<KeyValuePair<Expression<Func<T, object>>, bool>>()).Where(x => x.Key != null))
            {
                var key = order.Key.Compile();
                // The first entry picks OrderBy or OrderByDescending and later entries refine it.
                // For example, {Status: true, Name: false} sorts by Status descending, then Name
                // ascending. LINQ sorting is stable, so rows that tie keep their key order.
                sorted = sorted == null ? (order.Value ? rows.OrderByDescending(key) : rows.OrderBy(key))
                    : (order.Value ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            return (IEnumerable<T>)sorted ?? rows;
        }

        private static IList<T> Page(IEnumerable<T> rows, int pageSize, int pageIndex)
        {
            // A pageSize of zero or less returns everything, and pageIndex values below 1 count as
            // 1. For example, pageSize 10 and pageIndex 3 skip 20 rows and take 10.
            return (pageSize <= 0 ? rows : rows.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize)).ToList();
        }

        /// <summary>
        /// 查询单页列表数据
        /// </summary>
        /// <param name="pageSize">页码容量</param>
        /// <param name="pageIndex">当前页数(从1开始)</param>
        /// <param name="doCount">查询到几条满足条件的信息</param>
        /// <param name="linqOrder">排序条件,为空时默认ID</param>
        /// <param name="isDesc">是否降序,默认升序</param>
        /// <param name="linqWhere">搜索条件表达式</param>
        public static IList<T> GetAllList(int pageSize, int pageIndex, out long doCount, Expression<Func<T, object>> linqOrder = null, bool isDesc = false, Expression<Func<T, bool>> linqWhere = null)
        {
            var rows = Query(linqWhere);
            // The count covers every filtered row before paging, so it gives the total for
            // building page links.
            doCount = rows.Count;
            return Page(Sort(rows, Orders(linqOrder, isDesc)), pageSize, pageIndex);
        }

        /// <summary>
        /// 查询单页列表数据
        /// </summary>
        /// <param name="linqOrder">排序条件字典(排序条件=>是否降序),为空时默认ID</param>
        public static IList<T> GetAllList(int pageSize, int pageIndex, out long doCount, Dictionary<Expression<Func<T, object>>, bool> linqOrder, Expression<Func<T, bool>> linqWhere = null)
        {
            var rows = Query(linqWhere);
            doCount = rows.Count;
            // Dictionary entries are applied as sort keys in the dictionary's enumeration order.
            return Page(Sort(rows, linqOrder), pageSize, pageIndex);
        }

        /// <summary>
        /// 查询多条列表数据
        /// </summary>
        /// <param name="count">查询信息条数,0或负数则不限制</param>
        public static IList<T> GetAllList(int count = 0, Expression<Func<T, bool>> linqWhere = null, Expression<Func<T, object>> linqOrder = null, bool isDesc = false)
        {
            // count is used as the size of page 1, so a count of 0 or less returns all matches.
            return Page(Sort(Query(linqWhere), Orders(linqOrder, isDesc)), count, 1);
        }

        /// <summary>
        /// 查询多条列表数据
        /// </summary>
        /// <param name="count">查询信息条数,0或负数则不限制</param>
        /// <param name="linqOrder">排序条件字典(排序条件=>是否降序),为空时默认ID</param>
        public static IList<T> GetAllList(int count, Expression<Func<T, bool>> linqWhere, Dictionary<Expression<Func<T, object>>, bool> linqOrder)
        {
            return Page(Sort(Query(linqWhere), linqOrder), count, 1);
        }

        /// <summary>
        /// 条件查询总数量
        /// </summary>
        public static long GetCount(Expression<Func<T, bool>> linqWhere = null)
        {
            // Still loads and filters the whole table; no COUNT query is sent.
            return Query(linqWhere).Count;
        }
    }

    /// <summary>
    /// 写入上下文:数据库拒绝写入(唯一索引、外键等)时返回false,不抛出异常
    /// </summary>
    public sealed class MySystemDataWriteContext
    {
        /// <summary>
        /// 添加,成功后模型的ID为新记录的ID
        /// </summary>
        public bool InsertEntity<T>(T model) where T : class
        {
            // A null model returns false without resolving the table map.
            return model != null && Insert(MySystemDataSchema.Table(typeof(T)), model);
        }

        /// <summary>
        /// 按ID修改一条记录
        /// </summary>
        public bool UpdateEntity<T>(T model) where T : class
        {
            if (model == null)
            {
                return false;
            }
            var map = MySystemDataSchema.Table(typeof(T));
            // Every non-key column is overwritten from the model, so a property left at its
            // default also replaces the stored value.
            var columns = map.Columns.Where(c => c != map.Key).ToList();
            // Parameter names p0, p1 and so on follow the order of columns, which AddParameters
            // uses too.
            var sql = "UPDATE " + MySystemDataSchema.Quote(map.Table) + " SET "
                + string.Join(", ", columns.Select((c, i) => MySystemDataSchema.Quote(c.Name) + " = @p" + i))
                + " WHERE " + MySystemDataSchema.Quote(map.Key.Name) + " = @id";
            return Write(command =>
            {
                command.CommandText = sql;
                AddParameters(command, columns, model);
                command.Parameters.AddWithValue("id", map.Key.GetValue(model));
                // False when no row has that key, or when the database rejects the update.
                return command.ExecuteNonQuery() > 0;
            });
        }

        /// <summary>
        /// 删除满足条件的记录,有记录被删除时返回true
        /// </summary>
        public bool DeleteEntity<T>(Expression<Func<T, bool>> where) where T : class
        {
            if (where == null)
            {
                // A null condition deletes nothing, rather than deleting every row.
                return false;
            }
            var map = MySystemDataSchema.Table(typeof(T));
            // The condition runs in memory on the fully loaded table, and only the matching key
            // values are sent back to the database.
            var ids = Read(map).Cast<T>().Where(where.Compile()).Select(map.Key.GetValue).ToList();
            if (ids.Count == 0)
            {
                return false;
            }
            // Builds an array typed like the key property, for example long[], to send as the
            // array parameter for ANY.
            var idArray = Array.CreateInstance(map.Key.Property.PropertyType, ids.Count);
            for (int i = 0; i < ids.Count; i++)
            {
                idArray.SetValue(ids[i], i);
            }
            return Write(command =>
            {
                command.CommandText = "DELETE FROM " + MySystemDataSchema.Quote(map.Table) + " WHERE " + MySystemDataSchema.Quote(map.Key.Name) + " = ANY(@ids)";
                command.Parameters.AddWithValue("ids", idArray);
                // One statement removes all collected keys. Rows already gone by then only lower
                // the count, and the result is false only if none were deleted.
                return command.ExecuteNonQuery() > 0;
            });
        }

        /// <summary>
        /// 添加(不写自增主键,由数据库生成后回写到模型)
        /// </summary>
        internal static bool Insert(TableMap map, object model)
        {
            // The key column is included only when the database does not generate it.
            var columns = map.Columns.Where(c => !(map.IsIdentity && c == map.Key)).ToList();
            var sql = "INSERT INTO " + MySystemDataSchema.Quote(map.Table)
                + " (" + string.Join(", ", columns.Select(c => MySystemDataSchema.Quote(c.Name))) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ") RETURNING " + MySystemDataSchema.Quote(map.Key.Name);
            return Write(command =>
            {
                command.CommandText = sql;
                AddParameters(command, columns, model);
                // ExecuteScalar returns the RETURNING key, and SetValue converts it to the key
                // property's type. For example, a new model with ID 0 ends up holding the assigned
                // ID.
                map.Key.SetValue(model, command.ExecuteScalar());
                // Reaching this line means the row was inserted; a failed insert throws before it.
                return true;
            });
        }

        /// <summary>
        /// 读出整张表,按ID升序
        /// </summary>
        internal static List<object> Read(TableMap map)
        {
            var list = new List<object>();
            using (var connection = MySystemDataSchema.Open())
            using (var command = connection.CreateCommand())
            {
                // Selects columns in map.Columns order, so reader ordinal i lines up with
                // Columns[i] below.
                command.CommandText = "SELECT " + string.Join(", ", map.Columns.Select(c => MySystemDataSchema.Quote(c.Name)))
                    + " FROM " + MySystemDataSchema.Quote(map.Table) + " ORDER BY " + MySystemDataSchema.Quote(map.Key.Name);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Model types need a parameterless constructor, and NULL columns keep that
                        // constructor's values.
                        var model = Activator.CreateInstance(map.Type);
                        for (int i = 0; i < map.Columns.Count; i++)
                        {
                            map.Columns[i].SetValue(model, reader.GetValue(i));
                        }
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        private static void AddParameters(NpgsqlCommand command, IList<ColumnMap> columns, object model)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                // A null value is sent as DBNull.Value so that it is written as SQL NULL.
                command.Parameters.AddWithValue("p" + i, columns[i].GetValue(model) ?? DBNull.Value);
            }
        }

        private static bool Write(Func<NpgsqlCommand, bool> write)
        {
            try
            {
                using (var connection = MySystemDataSchema.Open())
                using (var command = connection.CreateCommand())
                {
                    // The command and connection are disposed when the delegate returns, so it
                    // must finish all its work inside the call.
                    return write(command);
                }
            }
            catch (PostgresException e)
            {
                Trace.TraceWarning("MySystemData: " + e.Message);
                return false;
            }
        }
    }
}
