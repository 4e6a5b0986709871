/*
 * Manages the stored settings for each third-party OAuth binder: the admin grid and form
 * definitions, validated insert, update and delete, and reads straight from the store or through a
 * per-type cache. Command is the shared prefix for the grid name, the permission menu codes, the
 * validator name and the cache keys, so these names change together. Each successful write calls
 * RemoveCache, which drops every key starting with Command + "_", including the per-type entries
 * that GetModelbyCache stores. Insert and Update both check the model with the validator built for
 * group "1" before touching ThirtPartyOAuthBinderConfigServices, and the list and count reads pass
 * straight through to MySystemDataServiceBase.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Linq.Expressions;
using Lanravia.Models;
using Lanravia.DAL;
using static Lanravia.UIContextBase;
using Lanravia.Enum;

namespace Lanravia.BLL
{
    /// <summary>
    /// 第三方登录管理方法宿主信息管理服务
    /// </summary>
    public class ThirtPartyOAuthBinderConfigManager
    {
        /// <summary>
        /// Prefix that yields names such as "ThirtPartyOAuthBinderConfigList" for the grid,
        /// "ThirtPartyOAuthBinderConfigEdit" for a menu permission and
        /// "ThirtPartyOAuthBinderConfig_Cache_&lt;type&gt;" for a cache key.
        /// </summary>
        public static readonly string Command = "ThirtPartyOAuthBinderConfig";

        #region 页面UI
        #region 初始化列表

        /// <summary>
        /// 读取初始化列表
        /// </summary>
        /// <returns></returns>
        public static FlexiGrid GetGrid()
        {
            // Read once per grid build; the Title column lambda captures this dictionary, so rows
            // reuse it instead of asking the factory again for each record.
            Dictionary<string, string> supportBinders = ThirtPartyOAuthFactory.GetSupportBinders();
            // Paging is turned off, so the list shows every record on one page.
            FlexiGrid flexiGrid = SimpleGrid("ThirdPartyOAuth_ApiManager", Command + "List")
                .SetUsePager(false)
                .AddGridColumn(new GridColumn("ID", "ID", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.ID), false, "left", 50))
                .AddGridColumn(new GridColumn("名称", "Title", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => supportBinders.GetStringValue(m.BinderType, m.BinderType)), false, "left", 200))
                .AddGridColumn(new GridColumn("标识", "BinderType", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.BinderType), false, "left", 200))
                .AddGridColumn(new GridColumn("登录跳转地址", "LoginRedirectUrl", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.LoginRedirectUrl), false, "left", 200))
                .AddGridColumn(new GridColumn("绑定跳转地址", "BindRedirectUrl", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.BindRedirectUrl), false, "left", 200))
                .AddGridColumn(new GridColumn("更新时间", "lastTime", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => TimeHelper.FormatTime(m.LastTime)), false, "center", 120))
                .AddGridColumn(new GridColumn("更新IP", "lastIp", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.LastIp), false, "center", 100))
                ;

            // Row and toolbar buttons are added only when a principal with a user model is
            // present; otherwise the grid has data columns but no actions.
            AuthorizeIdentity<PermissionsAdmin> authority = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();
            if (authority != null && authority.UserModel != null)
            {
                // Each action is gated separately by the menu code Command plus "Edit", "Add" or
                // "Delete", so a user can have any mix of the three buttons.
                if (AdminHelper.CheckMenus(authority.UserModel, Command + "Edit").success)
                {
                    // The edit link carries an {id} placeholder, and this column button is built
                    // from the record's ID.
                    flexiGrid.AddGridColumnButton(new GridColumnButton("ThirdPartyOAuth_Manager", GridColumnButtonType.IsOpen, "修改", "Edit_ID", GridServiceFun.Creat<ThirtPartyOAuthBinderConfig>(m => m.ID), "edit", Command + "Edit?id={id}", "", false, "center", 60));
                }

                if (AdminHelper.CheckMenus(authority.UserModel, Command + "Add").success)
                {
                    flexiGrid.AddGridButton(new GridButton("ThirdPartyOAuth_Manager", GridButtonType.IsOpen, "Add", "添加", Command + "Add", "add", " "));
                }

                if (AdminHelper.CheckMenus(authority.UserModel, Command + "Delete").success)
                {
                    // Delete goes through an ajax call under the list grid's own name, while Edit
                    // and Add open under "ThirdPartyOAuth_Manager".
                    flexiGrid.AddGridButton(new GridButton("ThirdPartyOAuth_ApiManager", GridButtonType.IsAjax, "Delete", "删除", Command + "Delete", "delete", " "));
                }
            }

            return flexiGrid;
        }
        #endregion
        /// <summary>
        /// 初始化前台验证
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static FormValidator GetFormValidator(string groupName)
        {
            // Five fields: a dropdown of supported binders, two checkbox lists filled from
            // ThirtPartyOAuthConfigManager's cached dictionary, and two redirect URLs limited to 1
            // to 200 characters. Bounds are passed as strings, so int.MaxValue + "" becomes
            // "2147483647" as the upper limit for the first three fields. Insert and Update build
            // this validator with group "1".
            return SimpleFormValidator("基本信息", Command + "GetFormValidator_").SetGroup(groupName)
                .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthBinderConfig>("平台", m => m.BinderType, DoNetControl.DropDownList).SetDefaultValue("").SetParam(ThirtPartyOAuthFactory.GetSupportBinders()).SetOnShow("请选择绑定方法", "请选择绑定方法", "请选择绑定方法").SetInputValidator(new InputValidator(FormValidType.Strlen, "0", int.MaxValue + "", "请选择绑定方法")))
                .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthBinderConfig>("注册平台", m => m.OAuthBindTypes, DoNetControl.checkbox).SetDefaultValue("").SetParam(ThirtPartyOAuthConfigManager.GetDictionarybyCache()).SetOnShow("请选择支持注册的第三方平台", "请选择支持注册的第三方平台", "请选择支持注册的第三方平台").SetInputValidator(new InputValidator(FormValidType.Strlen, "0", int.MaxValue + "", "请选择支持注册的第三方平台")))
                .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthBinderConfig>("登录平台", m => m.OAuthLoginTypes, DoNetControl.checkbox).SetDefaultValue("").SetParam(ThirtPartyOAuthConfigManager.GetDictionarybyCache()).SetOnShow("请选择支持登录的第三方平台", "请选择支持登录的第三方平台", "请选择支持登录的第三方平台").SetInputValidator(new InputValidator(FormValidType.Strlen, "0", int.MaxValue + "", "请选择支持登录的第三方平台")))
                .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthBinderConfig>("登录跳转地址", m => m.LoginRedirectUrl, DoNetControl.文本框).SetDefaultValue("").SetOnShow("请输入登录跳转地址", "请输入登录跳转地址", "请输入登录跳转地址").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "200", "登录跳转地址请输入200字符以内")))
                .AddFormValidatorItem(op => op.Creat<ThirtPartyOAuthBinderConfig>("绑定跳转地址", m => m.BindRedirectUrl, DoNetControl.文本框).SetDefaultValue("").SetOnShow("请输入绑定跳转地址", "请输入绑定跳转地址", "请输入绑定跳转地址").SetInputValidator(new InputValidator(FormValidType.Strlen, "1", "200", "绑定跳转地址请输入200字符以内")))
                ;
        }
        /// <summary>
        ///  清除列表缓存
        /// </summary>
        public static void RemoveCache()
        {
            // The prefix "ThirtPartyOAuthBinderConfig_" matches the "_Cache_" keys written by
            // GetModelbyCache, so every cached binder model is dropped.
            CacheHelper.RemoveStart(Command + "_");
        }
        #endregion
        /// <summary>
        /// 插入 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ResultModel Insert(ThirtPartyOAuthBinderConfig model)
        {
            ResultModel result = new ResultModel(Command);

            if (model == null)
            {
                result.Set(false, 1000, "获取信息失败！");
            }
            else
            {
                // The validator's result replaces the initial one; when the check fails, that
                // result is returned unchanged and nothing is written.
                result = GetFormValidator("1").Check(model);
                if (result.success)
                {
                    // Command is set again on the result returned by Check before the later Set
                    // calls fill in the outcome.
                    result.Set(Command);
                    // Only one record is allowed per BinderType; a second insert for the same type
                    // stops here with code 1001.
                    if (GetModelbyType(model.BinderType) != null)
                    {
                        result.Set(false, 1001, "该方法配置信息已经添加，请勿重复添加！");
                        return result;
                    }
                    // The add and last-change audit fields take the same IP and time, so a new
                    // record shows identical added and updated values.
                    model.AddIp = IPUrlHelper.GetIP();
                    model.AddTime = DateTime.Now;
                    model.LastTime = model.AddTime;
                    model.LastIp = model.AddIp;
                    // The service returns the new ID; a value of 0 or less is treated as failure
                    // (code 1003) and leaves the cache alone.
                    model.ID = ThirtPartyOAuthBinderConfigServices.Insert(model);
                    if (model.ID > 0)
                    {
                        // Cleared only after a successful insert, so GetModelbyCache reloads from
                        // the store on its next call.
                        RemoveCache();
                        result.Set(true, 1002, "操作成功！", model);
                    }
                    else
                    {
                        result.Set(false, 1003, "操作失败！");
                    }
                }
            }
            return result;

        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ResultModel Update(ThirtPartyOAuthBinderConfig model)
        {
            ResultModel result = new ResultModel(Command);

            if (model == null)
            {
                result.Set(false, 1000, "获取信息失败！");
            }
            else
            {
                result = GetFormValidator("1").Check(model);
                if (result.success)
                {
                    result.Set(Command);
                    // The stored record is loaded and changed; the submitted model is never saved
                    // directly, and an unknown ID gives code 2001.
                    ThirtPartyOAuthBinderConfig updateModel = GetModelbyId(model.ID);
                    if (updateModel == null)
                    {
                        result.Set(false, 2001, "未找到该方法配置信息！");
                        return result;
                    }
                    // The validator's item array lists the form fields that UI.SetChangeValue
                    // receives for copying from the submitted model onto the loaded record.
                    UI.SetChangeValue(updateModel, model, GetFormValidator("1").GetFormValidatorItemArray());
                    // Only LastTime and LastIp are refreshed here; AddTime and AddIp keep their
                    // stored values.
                    updateModel.LastTime = DateTime.Now;
                    updateModel.LastIp = IPUrlHelper.GetIP();
                    if (ThirtPartyOAuthBinderConfigServices.Update(updateModel))
                    {
                        RemoveCache();
                        result.Set(true, 2004, "操作成功！", updateModel);
                    }
                    else
                    {
                        result.Set(false, 2005, "操作失败！");
                    }
                }
            }
            return result;

        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ResultModel DeletebyId(long id)
        {
            ResultModel result = new ResultModel(Command);

            // There is no prior lookup, so the outcome rests entirely on the service's boolean;
            // failure gives 3003 and leaves the cache untouched.
            if (ThirtPartyOAuthBinderConfigServices.DeletebyId(id))
            {
                RemoveCache();
                result.Set(true, 3002, "操作成功！");
            }
            else
            {
                result.Set(false, 3003, "操作失败！");
            }

            return result;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="idlist"></param>
        /// <returns></returns>
        public static ResultModel DeleteList(IList<long> idlist)
        {
            ResultModel result = new ResultModel(Command);
            // A null or empty list is rejected with code 3000 before the store is called.
            if (idlist == null || idlist.Count == 0)
            {
                result.Set(false, 3000, "请选择要删除的信息！");
            }
            else
            {
                if (ThirtPartyOAuthBinderConfigServices.DeleteList(idlist))
                {
                    RemoveCache();
                    // Success here reports code 0, unlike the 3002 returned by DeletebyId.
                    result.Set(true, 0, "操作成功！");
                }
                else
                {
                    result.Set(false, 3003, "操作失败！");
                }
            }

            return result;
        }
        #region 数据访问

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static ThirtPartyOAuthBinderConfig GetModelbyId(long ID)
        {
            // Always reads from the store and bypasses the cache.
            return ThirtPartyOAuthBinderConfigServices.GetModelbyId(ID);
        }
        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="binderType"></param>
        /// <returns></returns>
        public static ThirtPartyOAuthBinderConfig GetModelbyCache(string binderType)
        {
            // For binderType "X" the key is "ThirtPartyOAuthBinderConfig_Cache_X". A null result
            // is not cached, so a type with no record hits the store on every call.
            ThirtPartyOAuthBinderConfig model = (ThirtPartyOAuthBinderConfig)CacheHelper.Get(Command + "_Cache_" + binderType);
            if (model == null)
            {
                model = GetModelbyType(binderType);
                if (model != null)
                {
                    CacheHelper.Set(Command + "_Cache_" + binderType, model);
                }
            }
            return model;
        }
        /// <summary>
        /// 根据类型获取模型
        /// </summary>
        /// <param name="binderType"></param>
        /// <returns></returns>
        public static ThirtPartyOAuthBinderConfig GetModelbyType(string binderType)
        {
            // Asks for at most one row whose BinderType matches, ordered by ID ascending because
            // isDesc is false, so the lowest ID wins if several match. Null is returned when
            // nothing matches.
            IList<ThirtPartyOAuthBinderConfig> list = GetAllList(1, model => model.BinderType == binderType, model => model.ID, false);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
        /// <summary>
        /// 获取分页数据
        /// </summary> 
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="doCount">总的数据量</param>
        /// <param name="linqOrder">排序</param>
        /// <param name="isDesc">是否倒序</param>
        /// <param name="linqWhere">条件</param>
        /// <returns></returns>
        public static IList<ThirtPartyOAuthBinderConfig> GetAllList(int pageSize, int pageIndex, out long doCount, Expression<Func<ThirtPartyOAuthBinderConfig, object>> linqOrder = null, bool isDesc = false, Expression<Func<ThirtPartyOAuthBinderConfig, bool>> linqWhere = null)
        {
            // Paged read; doCount receives the total number of matching rows reported by the base
            // service.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, isDesc, linqWhere);
        }
        /// <summary>
        /// 获取分页数据
        /// </summary> 
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="doCount">总的数据量</param>
        /// <param name="linqOrder">排序</param>
        /// <param name="linqWhere">条件</param>
        /// <returns></returns>
        public static IList<ThirtPartyOAuthBinderConfig> GetAllList(int pageSize, int pageIndex, out long doCount, Dictionary<Expression<Func<ThirtPartyOAuthBinderConfig, object>>, bool> linqOrder, Expression<Func<ThirtPartyOAuthBinderConfig, bool>> linqWhere = null)
        {
            // The dictionary maps each order expression to a bool, a multi-key form of the single
            // linqOrder plus isDesc pair above.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, linqWhere);
        }

        /// <summary>
        /// 获取数据
        /// </summary> 
        /// <param name="count">获取数量</param>
        /// <param name="linqWhere">条件</param>
        /// <param name="linqOrder">排序</param>
        /// <param name="isDesc">是否倒序</param>
        /// <returns></returns>
        public static IList<ThirtPartyOAuthBinderConfig> GetAllList(int count = 0, Expression<Func<ThirtPartyOAuthBinderConfig, bool>> linqWhere = null, Expression<Func<ThirtPartyOAuthBinderConfig, object>> linqOrder = null, bool isDesc = false)
        {
            // Unpaged read limited by count, which defaults to 0; GetModelbyType calls it with
            // count 1.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>.GetAllList(count, linqWhere, linqOrder, isDesc);
        }

        /// <summary>
        /// 获取数据
        /// </summary> 
        /// <param name="count">获取数量</param>
        /// <param name="linqWhere">条件</param>
        /// <param name="linqOrder">排序</param>
        /// <returns></returns>
        public static IList<ThirtPartyOAuthBinderConfig> GetAllList(int count, Expression<Func<ThirtPartyOAuthBinderConfig, bool>> linqWhere, Dictionary<Expression<Func<ThirtPartyOAuthBinderConfig, object>>, bool> linqOrder)
        {
            // Same as the overload above, but with dictionary ordering for several keys.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>.GetAllList(count, linqWhere, linqOrder);
        }
        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="linqWhere"></param>
        /// <returns></returns>
        public static long GetCount(Expression<Func<ThirtPartyOAuthBinderConfig, bool>> linqWhere = null)
        {
            // A null filter is the default and is passed through as given.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthBinderConfig>.GetCount(linqWhere);
        }
        #endregion
    }
}
