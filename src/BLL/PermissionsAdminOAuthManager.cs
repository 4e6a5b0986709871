/*
 * Admin-side business logic for records that link an administrator account to a third-party OAuth
 * identity made of a platform type, an OpenID and a UnionID. It builds the paged list grid, the
 * unpaged per-admin binding grid and the form validator. Insert runs that validator with group
 * "1", then either updates the IDs of a matching record or inserts a new one. Deletes, lookups and
 * counts pass straight through to the DAL or the generic data service, and their outcomes come
 * back as ResultModel codes tagged with Command. Both GetModelbyType overloads read a single row
 * ordered by ID through GetAllList.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Lanravia.Enum;

namespace Lanravia.BLL
{
    /// <summary>
    ///权限管理权限管理第三方授权表
    /// </summary>
    public class PermissionsAdminOAuthManager
    {
        /// <summary>
        /// Tag given to every ResultModel created here; Insert applies it again after validation
        /// has replaced its result.
        /// </summary>
        public const string Command = "PermissionsAdminOAuth";


        /// <summary>
        /// Builds the paged admin list of all bindings; each column renders a row through its
        /// GridServiceFun selector.
        /// </summary>
        public static UIContextBase.FlexiGrid GetGrid()
        {
            // Loaded once per call and captured by the platform column's selector, so every row's
            // lookup reuses this one dictionary; the raw type code is also passed as the second
            // argument of that lookup.
            var platformNames = ThirtPartyOAuthConfigManager.GetDictionarybyCache();

            UIContextBase.FlexiGrid grid = UIContextBase.SimpleGrid("ThirdPartyOAuth_ApiManager", "PermissionsAdminOAuthList")
                .SetUsePager(true)
                .AddGridColumn(new GridColumn("ID", "ID", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.ID), false, "left", 50))
                .AddGridColumn(new GridColumn("管理员ID", "UserID", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.UserID), false, "left", 100))
                .AddGridColumn(new GridColumn("第三方平台", "ThirdPartyType", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => platformNames.GetStringValue(m.ThirdPartyType, m.ThirdPartyType)), false, "left", 100))
                .AddGridColumn(new GridColumn("操作时间", "AddTime", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.AddTime.FormatTime()), false, "center", 120))
                .AddGridColumn(new GridColumn("操作IP", "AddIp", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.AddIp), false, "center", 100));
            // The delete button is added only when a signed-in admin exists and passes the menu
            // check for PermissionsAdminOAuthDelete; with no principal or no right the grid comes
            // back without it.
            AuthorizeIdentity<Models.PermissionsAdmin> identity = AuthorizeIHelper.GetPrincipal<Models.PermissionsAdmin>();
            if (identity != null && identity.UserModel != null)
            {
                if (AdminHelper.CheckMenus(identity.UserModel, "PermissionsAdminOAuthDelete").success)
                {
                    grid.AddGridButton(new GridButton("ThirdPartyOAuth_ApiManager", GridButtonType.IsAjax, "Delete", "删除", "PermissionsAdminOAuthDelete", "delete"));
                } 
            }

            // Filters: an admin drop-down whose choices come from PermissionsLogManager, plus a
            // MinTime/MaxTime calendar pair.
            grid.AddGridSearch(new GridSearch(DoNetControl.DropDownList, false, "PermissionsAdminId", "请选择管理员", "", 0, PermissionsLogManager.GetPermissionsAdminDictionary()))
                .AddGridSearch(new GridSearch(DoNetControl.Calendar, true, "MinTime", "开始时间", "", 120))
                .AddGridSearch(new GridSearch(DoNetControl.Calendar, true, "MaxTime", "结束时间", "", 120));
            return grid;
        }
        /// <summary>
        /// Builds the unpaged grid for binding and unbinding platforms; each row's state depends on
        /// whether its OpenID and UnionID are blank.
        /// </summary>
        public static UIContextBase.FlexiGrid GetBindGrid()
        {
            var platformNames = ThirtPartyOAuthConfigManager.GetDictionarybyCache();
            // A row counts as unbound only when both OpenID and UnionID are null or whitespace.
            // Its status cell is then a link that opens in a new window, pointing to the
            // platform's authorization URL built for PermissionsAdminOAuthBinder; otherwise the
            // cell reads as bound. An AddTime equal to TimeHelper.SqlDateTimeMin shows as an empty
            // cell.
            UIContextBase.FlexiGrid grid = UIContextBase.SimpleGrid("ThirdPartyOAuth_ApiManager", "PermissionsAdminOAuthBind")
                .SetUsePager(false)
                .AddGridColumn(new GridColumn("ID", "ID", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.ID), false, "left", 50))
                .AddGridColumn(new GridColumn("第三方平台", "ThirdPartyType", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => platformNames.GetStringValue(m.ThirdPartyType, m.ThirdPartyType)), false, "left", 120))
                .AddGridColumn(new GridColumn("状态", "OpenID", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => (string.IsNullOrWhiteSpace(m.OpenID) && string.IsNullOrWhiteSpace(m.UnionID)) ? LinkHelper.GetLink("点击绑定", ThirtPartyOAuthFactory.GetAuthorizationUrl(m.ThirdPartyType, typeof(PermissionsAdminOAuthBinder).Name)
                , "_blank") : "已绑定"), false, "center", 100))
                .AddGridColumn(new GridColumn("绑定时间", "AddTime", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.AddTime== TimeHelper.SqlDateTimeMin ? "" : m.AddTime.FormatTime()), false, "center", 120))
                .AddGridColumn(new GridColumn("操作IP", "AddIp", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => m.AddIp), false, "center", 100));
            // The unbind button's column value is null for unbound rows and the row ID as text
            // otherwise (ID 12 gives "12"), paired with the PermissionsAdminOAuthUnBind?id={id}
            // target.
            grid.AddGridColumnButton(new GridColumnButton("ThirdPartyOAuth_ApiManager", GridColumnButtonType.IsAjax, "解除绑定", "Unbind_ID", GridServiceFun.Creat<Models.PermissionsAdminOAuth>(m => (string.IsNullOrWhiteSpace(m.OpenID) && string.IsNullOrWhiteSpace(m.UnionID))?null: m.ID.ToString()), "delete", "PermissionsAdminOAuthUnBind?id={id}"));
            return grid;
        }
        /// <summary>
        /// groupName sets the validator group; Insert checks with group "1".
        /// </summary>
        public static UIContextBase.FormValidator GetFormValidator(string groupName)
        {
            var formValidator = UIContextBase.SimpleFormValidator("基本信息", "PermissionsAdminOAuthGetFormValidator_").SetGroup(groupName);
            formValidator.AddFormValidatorItem(
                op =>
                {
                    // Platform choices come from the supported auth list; the length rule spans 0
                    // to int.MaxValue, so the length check itself accepts an empty value.
                    op.Creat<Models.PermissionsAdminOAuth>("平台", m => m.ThirdPartyType, DoNetControl.DropDownList)
                    .SetDefaultValue("").SetParam(ThirtPartyOAuthFactory.GetSupportAuths())
                    .SetOnShow("请选择平台", "请选择平台", "请选择平台")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", int.MaxValue.ToString(), "请选择平台"));
                }
            ).AddFormValidatorItem(
                op =>
                {
                    // OpenID is required: 1 to 100 characters.
                    op.Creat<Models.PermissionsAdminOAuth>("OpenID", m => m.OpenID, DoNetControl.文本框)
                    .SetDefaultValue("")
                    .SetOnShow("请输入OpenID", "请输入OpenID", "请输入OpenID")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "100", "OpenID请输入100字符以内"));
                }
            ).AddFormValidatorItem(
                op =>
                {
                    // UnionID may be empty but is limited to 100 characters.
                    op.Creat<Models.PermissionsAdminOAuth>("UnionID", m => m.UnionID, DoNetControl.文本框)
                    .SetDefaultValue("")
                    .SetOnShow("请输入UnionID", "请输入UnionID", "")
                    .SetInputValidator(new InputValidator(FormValidType.Strlen, "0", "100", "UnionID请输入100字符以内"));
                }
            );

            return formValidator;
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void RemoveCache()
        {
            // Removes cached entries by the PermissionsAdminOAuth_ key prefix.
            CacheHelper.RemoveStart("PermissionsAdminOAuth_");
        }
        /// <summary>
        /// 添加一个信息
        /// </summary>
        /// <param name="model">信息内容</param>
        /// <returns></returns>
        public static ResultModel Insert(Models.PermissionsAdminOAuth model)
        {
            ResultModel result = new ResultModel(Command);
            // A null model fails with code 1000 before any validation runs.
            if (model == null)
            {
                result.Set(false, 1000, "获取信息失败！");
                return result;
            }
            // Check returns a new result, so on success the Command tag is set again below.
            result = GetFormValidator("1").Check(model);
            if (!result.success)
            {
                return result;
            }
            result.Set(Command);
            // The duplicate check covers the same platform, admin and OpenID; the match with the
            // lowest ID is used.
            var existing = GetModelbyType(model.ThirdPartyType, model.UserID, model.OpenID);
            if (existing!=null)
            {
                // The lookup already matched on OpenID, so a difference here normally means a new
                // UnionID. For example, a stored UnionID "u1" and an incoming "u2" update the
                // existing row (1002 or 1003), while identical values fail as a duplicate (1001).
                // AddIp and AddTime keep their stored values on update.
                if (model.OpenID != existing.OpenID || model.UnionID != existing.UnionID)
                {
                    existing.OpenID = model.OpenID ?? "";
                    existing.UnionID = model.UnionID ?? "";
                    if (DAL.PermissionsAdminOAuthServices.Update(existing))
                    {
                        result.Set(true, 1002, "操作成功！");
                    }
                    else
                    {
                        result.Set(false, 1003, "操作失败！");
                    }
                }
                else
                {
                    result.Set(false, 1001, "该授权已经添加绑定，请勿重复添加！");
                }
            }
            else
            {
                // Nulls are stored as empty strings, which keeps the UnionID != "" test in the
                // second GetModelbyType meaningful.
                model.OpenID = model.OpenID ?? "";
                model.UnionID = model.UnionID ?? "";
                model.AddIp = IPUrlHelper.GetIP();
                model.AddTime = DateTime.Now;
                // The DAL returns the new ID; a value of 0 or less is treated as a failed insert
                // (1003).
                model.ID = DAL.PermissionsAdminOAuthServices.Insert(model);
                if (model.ID > 0)
                {
                    result.Set(true, 1002, "操作成功！");
                }
                else
                {
                    result.Set(false, 1003, "操作失败！");
                }
            }
            return result;
        }
        /// <summary>
        /// 根据编号删除一个信息
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        public static ResultModel DeletebyId(long id)
        {
            ResultModel result = new ResultModel(Command);

            // No existence check is made; the DAL's boolean alone picks between 3002 and 3003.
            if (DAL.PermissionsAdminOAuthServices.DeletebyId(id))
            {
                result.Set(true, 3002, "操作成功！");
            }
            else
            {
                result.Set(false, 3003, "操作失败！");
            }
            return result;
        }
        /// <summary>
        /// 删除一系列信息
        /// </summary>
        /// <param name="idlist">编号</param>
        /// <returns></returns>
        public static ResultModel DeleteList(IList<long> idlist)
        {
            ResultModel result = new ResultModel(Command);

            // A null or empty list fails with 4000 and never reaches the DAL.
            if (idlist == null || idlist.Count == 0)
            {
                result.Set(false, 4000, "请选择要删除的信息！");
            }
            else if (DAL.PermissionsAdminOAuthServices.DeleteList(idlist))
            {
                result.Set(true, 4002, "操作成功！");
            }
            else
            {
                result.Set(false, 4003, "操作失败！");
            }
            return result;
        }
        /// <summary>
        /// Same flow as the DeleteList above, but userId is passed to the DAL together with the
        /// IDs.
        /// </summary>
        public static ResultModel DeleteList(long userId, IList<long> idlist)
        {
            ResultModel result = new ResultModel(Command);

            if (idlist == null || idlist.Count == 0)
            {
                result.Set(false, 4000, "请选择要删除的信息！");
            }
            else if (DAL.PermissionsAdminOAuthServices.DeleteList(userId,idlist))
            {
                result.Set(true, 4002, "操作成功！");
            }
            else
            {
                result.Set(false, 4003, "操作失败！");
            }
            return result;
        }
        /// <summary>
        /// 根据编号得到一个信息
        /// </summary>
        /// <param name="ID">编号</param>
        /// <returns></returns>
        public static Models.PermissionsAdminOAuth GetModelbyId(long ID)
        {
            return DAL.PermissionsAdminOAuthServices.GetModelbyId(ID);
        }

        /// <summary>
        /// 根据openID得到一个信息
        /// </summary>
        /// <returns></returns>
        public static Models.PermissionsAdminOAuth GetModelbyType(string thirdPartyType, long userID, string openID)
        {
            // Asks for one row matching platform, admin and OpenID, ordered by ID ascending
            // (isDesc defaults to false), and returns it, or null if none.
            var list = GetAllList(1,
                    model => model.ThirdPartyType == thirdPartyType && model.UserID == userID && model.OpenID == openID, model => model.ID);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
        /// <summary>
        /// 根据openID得到一个信息
        /// </summary>
        /// <returns></returns>
        public static Models.PermissionsAdminOAuth GetModelbyType(string thirdPartyType, string openID, string unionID)
        {
            // Searches across all admins: a row matches on OpenID, or on UnionID only when the
            // stored UnionID is non-empty. An empty incoming unionID therefore never matches rows
            // whose UnionID is also empty; for example, openID "a" with unionID "" matches only
            // rows whose OpenID is "a".
            var list = GetAllList(1,
                    model => model.ThirdPartyType == thirdPartyType && (model.OpenID == openID || (model.UnionID != "" && model.UnionID == unionID)), model => model.ID);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
        /// <summary>
        /// 获取分页集合
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="linqOrder"></param>
        /// <param name="isDesc"></param>
        /// <param name="linqWhere"></param>
        /// <returns></returns>
        public static IList<Models.PermissionsAdminOAuth> GetAllList(int pageSize, int pageIndex, out long doCount, Expression<Func<Models.PermissionsAdminOAuth, object>> linqOrder = null, bool isDesc = false, Expression<Func<Models.PermissionsAdminOAuth, bool>> linqWhere = null)
        {
            // Paged query delegated to the generic data service, which fills doCount.
            return MySystemData.MySystemDataServiceBase<Models.PermissionsAdminOAuth>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, isDesc, linqWhere);
        }
        /// <summary>
        /// 获取分页集合
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="linqOrder"></param>
        /// <param name="linqWhere"></param>
        /// <returns></returns>
        public static IList<Models.PermissionsAdminOAuth> GetAllList(int pageSize, int pageIndex, out long doCount, Dictionary<Expression<Func<Models.PermissionsAdminOAuth, object>>, bool> linqOrder, Expression<Func<Models.PermissionsAdminOAuth, bool>> linqWhere = null)
        {
            // Variant that orders by several expressions, each paired with a bool flag.
            return MySystemData.MySystemDataServiceBase<Models.PermissionsAdminOAuth>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, linqWhere);
        }
        /// <summary>
        /// 获取集合
        /// </summary>
        /// <param name="count"></param>
        /// <param name="linqWhere"></param>
        /// <param name="linqOrder"></param>
        /// <returns></returns>
        public static IList<Models.PermissionsAdminOAuth> GetAllList(int count = 0, Expression<Func<Models.PermissionsAdminOAuth, bool>> linqWhere = null, Expression<Func<Models.PermissionsAdminOAuth, object>> linqOrder = null, bool isDesc = false)
        {
            // Unpaged query; both GetModelbyType overloads pass count 1 and take the first row.
            return MySystemData.MySystemDataServiceBase<Models.PermissionsAdminOAuth>.GetAllList(count, linqWhere, linqOrder, isDesc);
        } 
        /// <summary>
        /// 获取集合
        /// </summary>
        /// <param name="count"></param>
        /// <param name="linqWhere"></param>
        /// <param name="linqOrder"></param>
        /// <returns></returns>
        public static IList<Models.PermissionsAdminOAuth> GetAllList(int count, Expression<Func<Models.PermissionsAdminOAuth, bool>> linqWhere, Dictionary<Expression<Func<Models.PermissionsAdminOAuth, object>>, bool> linqOrder)
        {
            return MySystemData.MySystemDataServiceBase<Models.PermissionsAdminOAuth>.GetAllList(count, linqWhere, linqOrder); 
        }
        /// <summary>
        /// 获取集合的数量
        /// </summary>
        /// <param name="linqWhere"></param>
        /// <returns></returns>
        public static long GetCount(Expression<Func<Models.PermissionsAdminOAuth, bool>> linqWhere = null)
        {
            return MySystemData.MySystemDataServiceBase<Models.PermissionsAdminOAuth>.GetCount(linqWhere);
        }
    }
}
