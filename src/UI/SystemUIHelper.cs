/*
 * Supplies the script list that back-office pages load, and turns a page of models into the object
 * returned for the grid's rows. ToResultJson reads the same FlexiGrid configuration that ToHtml
 * rendered. Cells are keyed by the column names that the header carries in data-field, and the set
 * of visible columns is filtered the same way in both places.
 */
using System.Collections.Generic;
using System.Linq;
using static Lanravia.UIHtml;

namespace Lanravia
{
    /// <summary>
    /// 后台界面公用方法
    /// </summary>
    public static class SystemUIHelper
    {
        /// <summary>
        /// jQuery 地址
        /// </summary>
        public const string JqueryScript = "/node_modules/jquery/dist/jquery.min.js";

        /// <summary>
        /// 后台页面脚本地址
        /// </summary>
        public const string ManagerScript = "/Scripts/manager.js";

        /// <summary>
        /// 后台页面需要的脚本
        /// </summary>
        /// <param name="isManager">是否包含后台页面脚本(表格、表单、Alert)</param>
        public static List<string> GetRequiredScriptList(bool isManager)
        {
            // jQuery always comes first, so when the list goes through ScriptHelper.GetScriptPath
            // it is loaded before the manager script.
            var list = new List<string> { JqueryScript };
            if (isManager)
            {
                list.Add(ManagerScript);
            }
            return list;
        }

        /// <summary>
        /// 表格数据:{page, total, rows:[{id, cells:{字段:HTML}, buttons:{按钮名:值或null}}]}
        /// </summary>
        /// <param name="grid">表格</param>
        /// <param name="page">当前页</param>
        /// <param name="total">总数,不大于0时为本次行数</param>
        /// <param name="list">数据</param>
        public static object ToResultJson<T>(UIContextBase.FlexiGrid grid, int page, long total, IEnumerable<T> list)
        {
            // The ID property is looked up once for the whole list, on the static type T rather
            // than on each row's runtime type.
            var idProperty = typeof(T).GetProperty("ID");
            var rows = new List<object>();
            // A null list gives an empty rows array. Null items are skipped and don't count toward
            // rows.Count.
            foreach (T model in list ?? Enumerable.Empty<T>())
            {
                if (model == null)
                {
                    continue;
                }
                var cells = new Dictionary<string, string>();
                foreach (var column in grid.Columns.Where(x => !x.IsHide))
                {
                    // Cells are keyed by column Name, so two visible columns with the same Name
                    // leave only the later one's value. A null result becomes an empty string.
                    cells[column.Name] = ToStr(column.Fun?.GetValue(model)) ?? "";
                }
                var buttons = new Dictionary<string, string>();
                foreach (var button in grid.ColumnButtons.Where(x => !x.IsHide))
                {
                    // Unlike cells, a null value is kept here rather than turned into an empty
                    // string.
                    buttons[button.Name] = ToStr(button.Fun?.GetValue(model));
                }
                // Without an ID property on T, the id is read from the cells through
                // GetStringValue with the key "ID" and "" as the fallback argument.
                string id = idProperty != null ? ToStr(idProperty.GetValue(model)) : cells.GetStringValue("ID", "");
                rows.Add(new { id, cells, buttons });
            }
            // When the caller passes 0 or a negative total, the number of rows actually built is
            // used instead. With total 0 and three non-null models, total becomes 3.
            return new { page, total = total > 0 ? total : rows.Count, rows };
        }
    }
}
