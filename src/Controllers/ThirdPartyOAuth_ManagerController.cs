/*
 * Serves the admin pages for third-party OAuth: grids listing admin bindings, binder
 * configurations and OAuth configurations, plus add and edit forms for the two configuration
 * kinds. Each action looks up the site by webId through a cached lookup and returns 404 when
 * Check404 rejects it. It then builds a ListModel or AddModel and renders the shared List.cshtml
 * or Add.cshtml view. Grid and form builders return a key/value pair: the value is HTML placed in
 * the model, and the key is a script list merged into the base required scripts before the script
 * tags are written. Forms post to the matching action on ThirdPartyOAuth_ApiManager, so saving is
 * handled there, not in these GET actions.
 */
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using Lanravia.Models;
using Lanravia.Enum;
using Lanravia.BLL;
using System.Web;
using System.Text;
using Newtonsoft.Json.Linq;
using Lanravia.PermissionsLogType;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using Lanravia.PermissionsAdminOAuthType;

namespace Lanravia.Controllers
{
    /// <summary>
    /// Controller for the admin area, derived from ManagerDefaultController. Each action is an
    /// HttpGet that only renders a page. The PageAdminValidate key on each action names the
    /// permission the attribute checks for that page.
    /// </summary>
    public class ThirdPartyOAuth_ManagerController : ManagerDefaultController
    {
        /// <summary>
        /// 管理员授权绑定列表
        /// </summary>
        [HttpGet, PageAdminValidate("PermissionsAdminOAuthList"), Description("管理员授权绑定列表")]
        public ActionResult PermissionsAdminOAuthList(long webId)
        {
            // The site record comes from the cache by id. Check404 decides whether the site may be
            // shown, and every later step reads its language and translation tables, so nothing is
            // built before this check passes.
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            // The title string given here is the page heading passed to the shared list view.
            var model = new ListModel(webModel, "管理员授权绑定列表");

            // The site's language and its search, button, grid and alert translations are applied
            // before ToHtml, so the rendered grid text already uses them.
            var gs = PermissionsAdminOAuthManager.GetGrid().SetLanguage(webModel.Language, webModel.ListSearchTranslate, webModel.ListButtonTranslate, webModel.ListGridTranslate, webModel.AlertTranslate);
            // ToHtml yields both the grid markup (Value) and the scripts the grid needs (Key), and
            // the two are consumed separately below.
            var gsKeyValue = gs.ToHtml();
            model.Content = new HtmlString(gsKeyValue.Value);

            StringBuilder script = new StringBuilder();
            // The iframe script is appended first and is built from the system "main" URL, so it
            // comes before the required script tags in the page.
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));
            // The grid's own scripts are merged into the base required list by
            // Lanravia_AddRangeOrCover before the tags are emitted.
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(gsKeyValue.Key)));
            model.ScriptCss = new HtmlString(script.ToString());

            // All three grid pages share one list view, and only the model contents differ.
            return View("~/Views/Manager/List.cshtml", model);
        }

        /// <summary>
        /// 管理员绑定列表
        /// </summary>
        [HttpGet, PageAdminValidate(""), Description("管理员绑定列表")]
        public ActionResult PermissionsAdminOAuthBind(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new ListModel(webModel, "管理员绑定列表");

            // The binding list uses GetBindGrid instead of GetGrid. SetLanguage is called as its
            // own statement on the next line and its return value is not kept.
            var gs = PermissionsAdminOAuthManager.GetBindGrid();
            gs.SetLanguage(webModel.Language, webModel.ListSearchTranslate, webModel.ListButtonTranslate, webModel.ListGridTranslate, webModel.AlertTranslate); 
            // Rendering happens after SetLanguage, so the grid output includes the translations
            // applied on the previous line.
            var gsKeyValue = gs.ToHtml();
            model.Content = new HtmlString(gsKeyValue.Value);

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(gsKeyValue.Key)));
            model.ScriptCss = new HtmlString(script.ToString());

            return View("~/Views/Manager/List.cshtml", model);
        }
        /// <summary>
        /// 授权绑定设置
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthBinderConfigList"), Description("授权绑定设置")]
        public ActionResult ThirtPartyOAuthBinderConfigList(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new ListModel(webModel, "授权绑定设置");

            var gs = ThirtPartyOAuthBinderConfigManager.GetGrid().SetLanguage(webModel.Language, webModel.ListSearchTranslate, webModel.ListButtonTranslate, webModel.ListGridTranslate, webModel.AlertTranslate);
            var gsKeyValue = gs.ToHtml();
            model.Content = new HtmlString(gsKeyValue.Value);

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(gsKeyValue.Key)));
            model.ScriptCss = new HtmlString(script.ToString());

            return View("~/Views/Manager/List.cshtml", model);
        }

        /// <summary>
        /// 授权绑定配置
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthBinderConfigEdit"), Description("授权绑定配置")]
        public ActionResult ThirtPartyOAuthBinderConfigEdit(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new AddModel(webModel, "授权绑定配置");

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));

            // The record id comes from the query string, not from the action's parameters. The
            // same value is also written into the reload URL built below, so a dropdown change
            // returns to the same record.
            var id = GetHelper.GetLong("id");

            // A null result means no record matched the id, and the else branch handles that case.
            var item = ThirtPartyOAuthBinderConfigManager.GetModelbyId(id);

            if (item != null)
            {
                // The form is filled from the stored record and posts to
                // ThirtPartyOAuthBinderConfigEdit on ThirdPartyOAuth_ApiManager.
                var fvKeyValue = ThirtPartyOAuthBinderConfigManager.GetFormValidator("1")
                    .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthBinderConfigEdit")
                    .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);

                model.FormItemList = new HtmlString(fvKeyValue.Value);
                script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));
            }
            else
            {
                // When no record is found, an empty object still feeds the form so the page
                // renders, and an alert script is then added telling the user the item was not
                // found.
                item = new ThirtPartyOAuthBinderConfig();
                var fvKeyValue = ThirtPartyOAuthBinderConfigManager.GetFormValidator("1")
                    .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthBinderConfigEdit")
                    .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);
                model.FormItemList = new HtmlString(fvKeyValue.Value);
                script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));
                // This alert script is appended after the required scripts, so the Alert function
                // is emitted later in the page than the scripts it may depend on.
                script.Append(ScriptHelper.GetJqueryScript("Alert('未找到该信息！',3,'back',false,'error',true);") + Environment.NewLine);

            }
            // Binds a change handler to the #ThirdPartyType dropdown that reloads the page with
            // the current id and the URL-encoded selected option. For example, id 5 and the option
            // value "x" give "?id=5&ThirdPartyType=x".
            script.Append(ScriptHelper.GetJqueryScript(ScriptHelper.GetBindScript("#ThirdPartyType", "change",
                            "var url = \"?id=" + id.ToString() + "&ThirdPartyType=\" + encodeURIComponent($(this).find(\"option:selected\").val());" + Environment.NewLine +
                            "window.location.href = url; ")));

            model.ScriptCss = new HtmlString(script.ToString());
            return View("~/Views/Manager/Add.cshtml", model);
        }
        /// <summary>
        /// 添加授权绑定
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthBinderConfigAdd"), Description("添加授权绑定")]
        public ActionResult ThirtPartyOAuthBinderConfigAdd(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new AddModel(webModel, "添加授权绑定");

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));


            // A fresh object supplies default field values, so the add form starts blank.
            var item = new ThirtPartyOAuthBinderConfig();

            // This form is the same one the edit page uses, but it posts to the Add action
            // instead.
            var fvKeyValue = ThirtPartyOAuthBinderConfigManager.GetFormValidator("1")
                .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthBinderConfigAdd")
                .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);

            model.FormItemList = new HtmlString(fvKeyValue.Value);
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));

            // The reload URL carries only ThirdPartyType and no id, so a dropdown change stays on
            // the add page.
            script.Append(ScriptHelper.GetJqueryScript(ScriptHelper.GetBindScript("#ThirdPartyType", "change",
                           "var url = \"?ThirdPartyType=\" + encodeURIComponent($(this).find(\"option:selected\").val());" + Environment.NewLine +
                           "window.location.href = url; ")));
            model.ScriptCss = new HtmlString(script.ToString());
            return View("~/Views/Manager/Add.cshtml", model);
        }







        /// <summary>
        /// 第三方授权设置
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthConfigList"), Description("第三方授权设置")]
        public ActionResult ThirtPartyOAuthConfigList(long webId)
        {
            // The OAuth configuration list follows the same lookup, grid and script steps as the
            // other list actions.
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new ListModel(webModel, "第三方授权设置");

            var gs = ThirtPartyOAuthConfigManager.GetGrid().SetLanguage(webModel.Language, webModel.ListSearchTranslate, webModel.ListButtonTranslate, webModel.ListGridTranslate, webModel.AlertTranslate);
            var gsKeyValue = gs.ToHtml();
            model.Content = new HtmlString(gsKeyValue.Value);

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(gsKeyValue.Key)));
            model.ScriptCss = new HtmlString(script.ToString());

            return View("~/Views/Manager/List.cshtml", model);
        }

        /// <summary>
        /// 第三方授权配置
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthConfigEdit"), Description("第三方授权配置")]
        public ActionResult ThirtPartyOAuthConfigEdit(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new AddModel(webModel, "第三方授权配置");

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));

            // As in the binder edit page, the id is read from the query string and reused in the
            // reload URL.
            var id = GetHelper.GetLong("id");

            var item = ThirtPartyOAuthConfigManager.GetModelbyId(id);

            if (item != null)
            {
                // A non-blank ThirdPartyType in the query overrides the stored type. After a
                // dropdown change the form is rebuilt for the newly selected type while the
                // record's other stored values stay in place. For example, a record stored as type
                // A and opened with ThirdPartyType=B renders the type-B form filled from that
                // record.
                var type = GetHelper.Get("ThirdPartyType");
                if (!string.IsNullOrWhiteSpace(type))
                {
                    item.ThirdPartyType = type;
                }

                // The type goes to GetFormValidator together with "1", so the fields built depend
                // on the type the previous step settled on.
                var fvKeyValue = ThirtPartyOAuthConfigManager.GetFormValidator(item.ThirdPartyType, "1")
                    .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthConfigEdit")
                    .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);

                model.FormItemList = new HtmlString(fvKeyValue.Value);
                script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));
            }
            else
            {
                item = new ThirtPartyOAuthConfig();
                // With no record found, the type comes only from the query and may be null or
                // empty. The form is still built from it before the not-found alert is added.
                item.ThirdPartyType = GetHelper.Get("ThirdPartyType");

                var fvKeyValue = ThirtPartyOAuthConfigManager.GetFormValidator(item.ThirdPartyType, "1")
                    .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthConfigEdit")
                    .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);
                model.FormItemList = new HtmlString(fvKeyValue.Value);
                script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));
                script.Append(ScriptHelper.GetJqueryScript("Alert('未找到该信息！',3,'back',false,'error',true);") + Environment.NewLine);

            }
            // The change handler matches the binder edit page: it reloads with the id and the
            // selected type, and the override step above then applies the new type.
            script.Append(ScriptHelper.GetJqueryScript(ScriptHelper.GetBindScript("#ThirdPartyType", "change",
                            "var url = \"?id=" + id.ToString() + "&ThirdPartyType=\" + encodeURIComponent($(this).find(\"option:selected\").val());" + Environment.NewLine +
                            "window.location.href = url; ")));

            model.ScriptCss = new HtmlString(script.ToString());
            return View("~/Views/Manager/Add.cshtml", model);
        }
        /// <summary>
        /// 添加第三方授权
        /// </summary>
        [HttpGet, PageAdminValidate("ThirtPartyOAuthConfigAdd"), Description("添加第三方授权")]
        public ActionResult ThirtPartyOAuthConfigAdd(long webId)
        {
            var webModel = WebInfoManager.GetModelbyCacheId(webId);
            if (!WebInfoManager.Check404(webModel))
            {
                return new HttpNotFoundResult();
            }

            var model = new AddModel(webModel, "添加第三方授权");

            StringBuilder script = new StringBuilder();
            script.Append(ScriptHelper.GetInIframeScript(model.GetSysUrl("main")));


            var item = new ThirtPartyOAuthConfig();
            // On the add page the type can only come from the query string, which the dropdown
            // handler below sets.
            item.ThirdPartyType = GetHelper.Get("ThirdPartyType");
            // Scope is set to null explicitly before the form is rendered, so the new form is
            // built with no Scope value.
            item.Scope = null;

            // The type chosen above decides which form fields the validator builds, and the form
            // posts to ThirtPartyOAuthConfigAdd on ThirdPartyOAuth_ApiManager.
            var fvKeyValue = ThirtPartyOAuthConfigManager.GetFormValidator(item.ThirdPartyType, "1")
                .SetPostFormValidator("ThirdPartyOAuth_ApiManager", "ThirtPartyOAuthConfigAdd")
                .SetLanguage(webModel.Language, webModel.AddEditTranslate).ToSetHtml(item);

            model.FormItemList = new HtmlString(fvKeyValue.Value);
            script.Append(ScriptHelper.GetScriptPath(SystemUIHelper.GetRequiredScriptList(true).Lanravia_AddRangeOrCover(fvKeyValue.Key)));

            // Choosing another type reloads this add page with only ThirdPartyType in the query,
            // and that value then fills item.ThirdPartyType on the next request.
            script.Append(ScriptHelper.GetJqueryScript(ScriptHelper.GetBindScript("#ThirdPartyType", "change",
                           "var url = \"?ThirdPartyType=\" + encodeURIComponent($(this).find(\"option:selected\").val());" + Environment.NewLine +
                           "window.location.href = url; ")));
            model.ScriptCss = new HtmlString(script.ToString());
            return View("~/Views/Manager/Add.cshtml", model);
        }
    }
}
