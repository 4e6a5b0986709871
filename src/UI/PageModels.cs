/*
 * View models for the back-office pages. The base class keeps the site and title and builds
 * site-scoped paths, while ListModel and AddModel each add one pre-rendered HTML block, for the
 * grid or for the form.
 */
using System.Web;
using Lanravia.Models;

namespace Lanravia
{
    /// <summary>
    /// 后台页面模型
    /// </summary>
    public abstract class ManagerPageModel
    {
        /// <summary>站点</summary>
        public WebInfo WebInfo { get; private set; }
        /// <summary>页面标题</summary>
        public string Title { get; set; }
        /// <summary>页面脚本与样式</summary>
        public IHtmlString ScriptCss { get; set; } = new HtmlString("");

        protected ManagerPageModel(WebInfo webInfo, string title)
        {
            // Falling back to a new WebInfo keeps GetSysUrl and views from dereferencing null when
            // no site is given.
            WebInfo = webInfo ?? new WebInfo();
            Title = title;
        }

        /// <summary>
        /// 本站后台页面地址 /{webId}/{name}
        /// </summary>
        /// <param name="name">页面名称</param>
        public string GetSysUrl(string name)
        {
            // Leading slashes on name are stripped so they don't double up. For a site whose ID is
            // 5, "/user/list" and "user/list" both give "/5/user/list", and a null name gives
            // "/5/".
            return "/" + WebInfo.ID + "/" + (name ?? "").TrimStart('/');
        }
    }

    /// <summary>
    /// 列表页模型
    /// </summary>
    public class ListModel : ManagerPageModel
    {
        /// <summary>列表内容(表格HTML)</summary>
        public IHtmlString Content { get; set; } = new HtmlString("");

        public ListModel(WebInfo webInfo, string title) : base(webInfo, title)
        {
        }
    }

    /// <summary>
    /// 添加编辑页模型
    /// </summary>
    public class AddModel : ManagerPageModel
    {
        /// <summary>表单HTML</summary>
        public IHtmlString FormItemList { get; set; } = new HtmlString("");

        public AddModel(WebInfo webInfo, string title) : base(webInfo, title)
        {
        }
    }
}
