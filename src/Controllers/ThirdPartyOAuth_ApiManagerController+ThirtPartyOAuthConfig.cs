/*
 * Admin API endpoints that list, edit, add and delete third-party authorization configuration
 * records through ThirtPartyOAuthConfigManager. The list action can narrow records to one
 * ThirdPartyType. Edit and add read that type from the request before anything else, because it
 * selects the validator whose field list drives the form binding. After each edit, add or delete
 * attempt, the calling admin and the outcome go to PermissionsLogManager under the config log
 * type, and the ResultModel is returned through SetCurrentPostLang.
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
    /// 第三方授权
    /// </summary>
    public partial class ThirdPartyOAuth_ApiManagerController
    {
        /// <summary>
        /// 获取第三方授权列表
        /// </summary>
        /// <param name="webId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthConfigList", false)]
        [Description("获取第三方授权列表")]
        public ResultModel ThirtPartyOAuthConfigList(long webId,[FromBody] GetThirtPartyOAuthConfigListModel model)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthConfigList");
            // Paging values are normalized as in the binder list: page below 1 becomes 1, and rp
            // outside 1 to 2000 becomes 20, so rp=-3 becomes 20 and rp=100 stays.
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

            System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> searchWhere = MyExtensions.True<ThirtPartyOAuthConfig>();
            // The type filter is added only for a non-blank ThirdPartyType, so null, empty or
            // whitespace-only values leave the predicate unfiltered by type.
            if (!String.IsNullOrWhiteSpace(model.ThirdPartyType))
            {
                searchWhere = searchWhere.And(li => li.ThirdPartyType == model.ThirdPartyType);
            }
           

            IList<ThirtPartyOAuthConfig> list = ThirtPartyOAuthConfigManager.GetAllList(0, searchWhere, li => li.ID);

            m.Set(true, 0, "获取数据成功！", SystemUIHelper.ToResultJson(ThirtPartyOAuthConfigManager.GetGrid(), page, recordCount, list));
            return m.SetCurrentPostLang();
        }

        /// <summary>
        /// url的post参数类型
        /// </summary>
        public class GetThirtPartyOAuthConfigListModel
        {
            /// <summary>
            /// Optional type filter for the list action; leaving it blank lists every type.
            /// </summary>
            public string ThirdPartyType { get; set; }
           
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthConfigEdit", false)]
        [Description("编辑第三方授权信息")]
        public ResultModel ThirtPartyOAuthConfigEdit(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthConfigEditAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            ThirtPartyOAuthConfig model = new ThirtPartyOAuthConfig();
            model.ID = PostHelper.GetLong("id");
            // ThirdPartyType is read before binding because GetFormValidator takes it together
            // with the key "1", so the fields bound for the record depend on its type; an absent
            // value is read as an empty string.
            model.ThirdPartyType = PostHelper.Get("ThirdPartyType", "");
            string msg = "修改第三方授权信息[ID:" + model.ID.ToString() + "]";

            UI.GetPostValue(model, ThirtPartyOAuthConfigManager.GetFormValidator(model.ThirdPartyType, "1").formValidatorArray);
            m = ThirtPartyOAuthConfigManager.Update(model);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                m.content = "location";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthConfigAdd", false)]
        [Description("添加第三方授权信息")]
        public ResultModel ThirtPartyOAuthConfigAdd(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthConfigAddAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            ThirtPartyOAuthConfig model = new ThirtPartyOAuthConfig();
            // As in edit, the type is read first so the validator for that type decides which
            // posted fields are bound; no ID is read, so the new record's ID stays as the
            // constructor left it.
            model.ThirdPartyType = PostHelper.Get("ThirdPartyType", "");
            UI.GetPostValue(model, ThirtPartyOAuthConfigManager.GetFormValidator(model.ThirdPartyType, "1").formValidatorArray);
            // Built after binding so the log names the record by its posted Name.
            string msg = "添加第三方授权信息[" + model.Name + "]";
            m = ThirtPartyOAuthConfigManager.Insert(model);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                // Edit and add both return location in content on success; failed calls keep the
                // manager's content, and their log entry carries showMessage.
                m.content = "location";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("ThirtPartyOAuthConfigDelete", false)]
        [Description("删除第三方授权信息")]
        public ResultModel ThirtPartyOAuthConfigDelete(long webId)
        {
            ResultModel m = new ResultModel("ThirtPartyOAuthConfigDeleteAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            List<long> ids = PostHelper.GetLongList("id");

            // An empty or missing id list ends the request with code 10000 before any delete or
            // log write.
            if (ids == null || ids.Count == 0)
            {
                m.Set(false, 10000, "请选择要操作的信息");
                return m.SetCurrentPostLang();
            }

            // The id list is embedded as JSON; for example, ids 5, 6 and 9 appear as [5,6,9] in
            // the log text.
            string msg = "删除第三方授权信息[ID:" + JsonHelper.ToJsonString(ids) + "]资料";

            m = ThirtPartyOAuthConfigManager.DeleteList(ids);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                // Delete success leaves content empty rather than setting location.
                m.content = "";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsLogType.ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
            return m.SetCurrentPostLang();
        }
    }
}
