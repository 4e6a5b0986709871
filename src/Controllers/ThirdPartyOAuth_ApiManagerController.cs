/*
 * Admin API endpoints over admin OAuth binding records, together with the partial controller's
 * base declaration deriving from MyApiController. Two endpoints serve record management: a list
 * filtered by admin and add-time range, and a delete by id list. Two serve the calling admin's own
 * bindings: one returns a row for every binder type the factory reports, filling unbound types
 * with placeholder rows, and one unbinds selected rows, passing the caller's ID along with the
 * ids. Delete and unbind both log under the PermissionsAdminOAuthList log type, with success or
 * failure text.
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
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace Lanravia.Controllers
{
    /// <summary>
    /// 管理员授权绑定
    /// </summary>
    public partial class ThirdPartyOAuth_ApiManagerController : MyApiController
    {
        /// <summary>
        /// 获取管理员授权绑定列表
        /// </summary>
        /// <param name="webId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [ApiAdminValidate("PermissionsAdminOAuthList", false)]
        [Description("获取管理员授权绑定列表")]
        public ResultModel PermissionsAdminOAuthList(long webId,[FromBody] GetPermissionsAdminOAuthListModel model)
        {
            ResultModel m = new ResultModel("PermissionsAdminOAuthList");
            int page = PostHelper.GetInt("page", 1);
            // page below 1 becomes 1 and rp outside 1 to 2000 becomes 20, matching the other list
            // actions of this controller.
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

            System.Linq.Expressions.Expression<Func<PermissionsAdminOAuth, bool>> searchWhere = MyExtensions.True<PermissionsAdminOAuth>();
            // Each filter is ANDed on only when supplied; a PermissionsAdminId of 0 or less means
            // all admins.
            if (model.PermissionsAdminId > 0)
            {
                searchWhere = searchWhere.And(li => li.UserID == model.PermissionsAdminId);
            }

            // Both time bounds are inclusive and independent, so giving only MinTime lists
            // bindings added at or after it, and giving both keeps AddTime between them, endpoints
            // included.
            if (model.MinTime.HasValue)
            {
                searchWhere = searchWhere.And(li => li.AddTime >= model.MinTime.Value);
            }

            if (model.MaxTime.HasValue)
            {
                searchWhere = searchWhere.And(li => li.AddTime <= model.MaxTime.Value);
            }


            IList<PermissionsAdminOAuth> list = PermissionsAdminOAuthManager.GetAllList(0,searchWhere, li => li.ID);

            m.Set(true, 0, "获取数据成功！", SystemUIHelper.ToResultJson(PermissionsAdminOAuthManager.GetGrid(), page, recordCount, list));
            return m.SetCurrentPostLang();
        }
        /// <summary>
        /// url的post参数类型
        /// </summary>
        public class GetPermissionsAdminOAuthListModel
        {
            /// <summary>
            /// Matched against UserID; 0 disables the filter.
            /// </summary>
            public long PermissionsAdminId { get; set; }
            /// <summary>
            /// Null bounds add no condition.
            /// </summary>
            public DateTime? MinTime { get; set; }
            public DateTime? MaxTime { get; set; }
        }

        [System.Web.Http.HttpPost]
        [ApiAdminValidate("PermissionsAdminOAuthDelete", false)]
        [Description("删除管理员授权绑定信息")]
        public ResultModel PermissionsAdminOAuthDelete(long webId)
        {
            ResultModel m = new ResultModel("PermissionsAdminOAuthDeleteAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            List<long> ids = PostHelper.GetLongList("id");

            // Missing or empty ids return code 10000 with no delete and no log entry.
            if (ids == null || ids.Count == 0)
            {
                m.Set(false, 10000, "请选择要操作的信息");
                return m.SetCurrentPostLang();
            }

            string msg = "删除管理员授权绑定信息[ID:" + JsonHelper.ToJsonString(ids) + "]资料";

            m = PermissionsAdminOAuthManager.DeleteList(ids);
            if (m.success)
            {
                // Logged under the same PermissionsAdminOAuthList log type that the unbind action
                // uses, with success or failure text built from msg.
                PermissionsLogManager.Insert(PermissionsAdminOAuthType.PermissionsAdminOAuthLogType.PermissionsAdminOAuthList
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                m.content = "";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsAdminOAuthType.PermissionsAdminOAuthLogType.PermissionsAdminOAuthList
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }
           
          
            
            return m.SetCurrentPostLang();
        }

        /// <summary>
        /// 获取管理员授权绑定列表
        /// </summary>
        /// <param name="webId"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [ApiAdminValidate("", false)]
        [Description("获取管理员授权绑定列表")]
        public ResultModel PermissionsAdminOAuthBind(long webId)
        {
            ResultModel m = new ResultModel("PermissionsAdminOAuthBind");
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

            System.Linq.Expressions.Expression<Func<PermissionsAdminOAuth, bool>> searchWhere = MyExtensions.True<PermissionsAdminOAuth>();
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            // Without an identity or user model the ID falls back to 0, and the query then filters
            // on UserID 0.
            long userId = authorizeIdentity?.UserModel?.ID ?? 0;
            searchWhere = searchWhere.And(li => li.UserID == userId);
            IList<PermissionsAdminOAuth> list = PermissionsAdminOAuthManager.GetAllList(0, searchWhere, li => li.ID);

            if (list == null)
            {
                list = new List<PermissionsAdminOAuth>();
            }

            // GetSupportBinderAuths is keyed by the simple name of the PermissionsAdminOAuthBinder
            // type, and each returned entry's ThirdPartyType is checked against the rows already
            // in the list.
            foreach (ThirtPartyOAuth item in ThirtPartyOAuthFactory.GetSupportBinderAuths(typeof(PermissionsAdminOAuthBinder).Name))
            {
                // A placeholder is added only when no row of that type is in the list yet; added
                // placeholders join the list, so a type returned twice still gets one row. For
                // example, if the factory returns types A, B and C and the admin has bound only B,
                // the result holds the stored B row followed by placeholders for A and C.
                if (list.FirstOrDefault(x => x.ThirdPartyType == item.ThirdPartyType) == null)
                {
                    // Placeholders carry ID 0, an empty OpenID, UnionID and AddIp, and
                    // TimeHelper.SqlDateTimeMin as AddTime, so in this list a row with ID 0 marks
                    // a type not yet bound.
                    list.Add(new PermissionsAdminOAuth()
                    {
                        ID = 0,
                        ThirdPartyType = item.ThirdPartyType,
                        UserID = userId,
                        OpenID = "",
                        UnionID = "",
                        AddTime = TimeHelper.SqlDateTimeMin,
                        AddIp=""
                    });
                }
            }

            // GetBindGrid supplies the columns here instead of the GetGrid layout used by the
            // admin list.
            m.Set(true, 0, "获取数据成功！", SystemUIHelper.ToResultJson(PermissionsAdminOAuthManager.GetBindGrid(), page, recordCount, list));
            return m.SetCurrentPostLang();
        }


        [System.Web.Http.HttpPost]
        [ApiAdminValidate("", false)]
        [Description("删除管理员授权绑定信息")]
        public ResultModel PermissionsAdminOAuthUnBind(long webId)
        {
            ResultModel m = new ResultModel("PermissionsAdminOAuthUnBindAPI");
            AuthorizeIdentity<PermissionsAdmin> authorizeIdentity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            List<long> ids = PostHelper.GetLongList("id");

            if (ids == null || ids.Count == 0)
            {
                m.Set(false, 10000, "请选择要操作的信息");
                return m.SetCurrentPostLang();
            }

            string msg = "解除管理员授权绑定信息[ID:" + JsonHelper.ToJsonString(ids) + "]资料";
            // Unlike the admin delete, the manager receives the caller's ID alongside the ids; the
            // ID is 0 when no identity or user model is present.
            long userId = authorizeIdentity?.UserModel?.ID??0;
            m = PermissionsAdminOAuthManager.DeleteList(userId, ids);
            if (m.success)
            {
                PermissionsLogManager.Insert(PermissionsAdminOAuthType.PermissionsAdminOAuthLogType.PermissionsAdminOAuthList
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, ("成功" + msg));
                m.content = "";
            }
            else
            {
                PermissionsLogManager.Insert(PermissionsAdminOAuthType.PermissionsAdminOAuthLogType.PermissionsAdminOAuthList
                , authorizeIdentity.UserModel.ID, authorizeIdentity.UserModel.UserName, authorizeIdentity.UserModel.Name, (msg + "失败:" + m.showMessage));
            }



            return m.SetCurrentPostLang();
        }

    }
}
