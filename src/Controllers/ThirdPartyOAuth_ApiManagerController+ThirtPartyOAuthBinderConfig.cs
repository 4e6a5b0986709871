/*
 * Admin API endpoints for listing, editing, adding and deleting binder configuration records, as
 * POST actions of the shared partial controller. Each action builds a ResultModel and reads
 * request values through PostHelper or UI.GetPostValue. It then hands the record to
 * ThirtPartyOAuthBinderConfigManager and returns the result through SetCurrentPostLang. Edit, add
 * and delete first fetch the calling admin from AuthorizeIHelper, so PermissionsLogManager gets
 * one entry under the binder config log type naming that admin and the outcome.
 */
using Lanravia.BLL;
using Lanravia.Models;
using Come.CollectiveOAuth.Models;
using Come.CollectiveOAuth.Request;
using Come.CollectiveOAuth.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace Lanravia.Controllers
{
    /// <summary>
    /// 授权绑定
    /// </summary>
    public partial class ThirdPartyOAuth_ApiManagerController
    {
        /// <summary>
        /// 获取授权绑定列表
        /// </summary>
        /// <param name="webId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthBinderConfigList", false)]
        [Description("获取授权绑定列表")]
        public ResultModel ThirtPartyOAuthBinderConfigList(long webId,[FromBody] GetThirtPartyOAuthBinderConfigListModel model)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthBinderConfigList");
            // The page number falls back to 1 when below 1, and rp (read with 23 as its fallback)
            // is forced to 20 when it lands outside 1 to 2000; for example rp=5000 or rp=0 both
            // become 20, while rp=50 is kept.
            int page = PostHelper.GetInt("page", 1);
            int rp = PostHelper.GetInt("rp", 23);
            if (page < 1)
            {
                page = 1;
            }
            if (rp < 1 || rp > 2000)
            {
                rp = 20;
            }

            long recordCount = 0;

            // The predicate starts from MyExtensions.True and nothing is ANDed onto it, so the
            // query gets only this base condition; the posted model has no fields to filter by.
            System.Linq.Expressions.Expression<Func<ThirtPartyOAuthBinderConfig, bool>> searchWhere = MyExtensions.True<ThirtPartyOAuthBinderConfig>();



            IList<ThirtPartyOAuthBinderConfig> list = ThirtPartyOAuthBinderConfigManager.GetAllList(0, searchWhere, li => li.ID);

            // ToResultJson combines the column grid from GetGrid, the page and recordCount values,
            // and the list into the success payload.
            m.Set(true, 0, "获取数据成功！", SystemUIHelper.ToResultJson(ThirtPartyOAuthBinderConfigManager.GetGrid(), page, recordCount, list));
            return m.SetCurrentPostLang();
        }

        /// <summary>
        /// url的post参数类型
        /// </summary>
        public class GetThirtPartyOAuthBinderConfigListModel
        {
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthBinderConfigEdit", false)]
        [Description("编辑授权绑定信息")]
        public ResultModel ThirtPartyOAuthBinderConfigEdit(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthBinderConfigEditAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            ThirtPartyOAuthBinderConfig model = new ThirtPartyOAuthBinderConfig();

            // The record ID comes from the posted id field rather than from the form binding
            // below, and is set first so the log message built next can include it.
            model.ID = PostHelper.GetLong("id");

            string msg = "修改授权绑定信息[ID:" + model.ID.ToString() + "]";

            // UI.GetPostValue copies posted values into the model using the field list of the
            // validator selected by the key "1"; the add action uses the same key, so both actions
            // bind the same fields.
            UI.GetPostValue(model, ThirtPartyOAuthBinderConfigManager.GetFormValidator("1").formValidatorArray);
            m = ThirtPartyOAuthBinderConfigManager.Update(model);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                // On success the result content is replaced with the string location, as in the
                // add action; on failure the content Update produced is kept.
                m.content = "location";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthBinderConfigAdd", false)]
        [Description("添加授权绑定信息")]
        public ResultModel ThirtPartyOAuthBinderConfigAdd(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthBinderConfigAddAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            ThirtPartyOAuthBinderConfig model = new ThirtPartyOAuthBinderConfig();
            // Binding comes before the message because the message quotes BinderType, which is
            // only filled once the posted values are copied in; no ID is read from the request for
            // a new record.
            UI.GetPostValue(model, ThirtPartyOAuthBinderConfigManager.GetFormValidator("1").formValidatorArray);
            string msg = "添加授权绑定信息[" + model.BinderType + "]";
            m = ThirtPartyOAuthBinderConfigManager.Insert(model);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                m.content = "location";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthBinderConfigDelete", false)]
        [Description("删除授权绑定信息")]
        public ResultModel ThirtPartyOAuthBinderConfigDelete(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthBinderConfigDeleteAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            List<long> ids = PostHelper.GetLongList("id");

            // A missing or empty id list returns failure code 10000 at once, so DeleteList is
            // never called and nothing is logged.
            if (ids == null || ids.Count == 0)
            {
                m.Set(false, 10000, "请选择要操作的信息");
                return m.SetCurrentPostLang();
            }

            // The ids are serialized into the log text, so posting ids 3 and 7 records them as
            // [3,7].
            string msg = "删除授权绑定信息[ID:" + JsonHelper.ToJsonString(ids) + "]资料";

            m = ThirtPartyOAuthBinderConfigManager.DeleteList(ids);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                // A successful delete clears content instead of setting location as add and edit
                // do.
                m.content = "";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }
    }
}
