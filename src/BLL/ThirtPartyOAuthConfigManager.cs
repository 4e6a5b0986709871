/*
 * Manages the stored OAuth settings for each third-party login platform. It builds the admin list
 * grid and a per-platform edit form, checks and saves inserts, updates and deletes through
 * ThirtPartyOAuthConfigServices, and answers lookups. Insert and Update both rebuild the form
 * validator for the model's ThirdPartyType and check the model against it before touching storage.
 * Which fields get checked therefore depends on whether that type is listed by
 * ThirtPartyOAuthFactory.GetSupportAuths(). Each successful write then calls RemoveCache, which
 * clears by the same prefix that the per-ID cache and both cached platform lists use as their
 * keys.
 */
using Lanravia.Models;
using static Lanravia.UIContextBase;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanravia.DAL;
using Lanravia.Enum;
using static Lanravia.GridServiceFun;

namespace Lanravia.BLL
{
    /// <summary>
    /// 后台管理器  
    /// </summary>
    public class ThirtPartyOAuthConfigManager
    {
        #region 属性

        /// <summary>
        /// Prefix for the menu permission codes checked in GetGrid, the action URLs, the validator
        /// key and every cache key in this class. Changing it moves all of them together, and
        /// entries cached under the old prefix are no longer cleared by RemoveCache.
        /// </summary>
        public static readonly String Command = "ThirtPartyOAuthConfig";
        #endregion

        #region UI页面组件

        /// <summary>
        /// 获取列表数据回调页面的表格控件
        /// </summary>
        /// <returns></returns>
        public static FlexiGrid GetGrid()
        {
            // Paging is switched off, so the grid shows every row the list callback returns. Each
            // column reads one config field through a Creat selector.
            FlexiGrid grid = UIContextBase.SimpleGrid("ThirdPartyOAuth_ApiManager", Command + "List")
                .SetUsePager(false)
                  .AddGridColumn(new GridColumn("ID", "ID", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      return m.ID;
                  }), false, "left", 50, false))
                  .AddGridColumn(new GridColumn("名称", "Name", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      return m.Name;
                  }), false, "left", 200, false))
                  .AddGridColumn(new GridColumn("标识", "ThirdPartyType", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      return m.ThirdPartyType;
                  }), false, "left", 200, false))
                  .AddGridColumn(new GridColumn("图标", "Icon", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      // Icon is appended as an extra CSS class after layui-icon-social, so the
                      // stored value is a class name, not an image path.
                      return IconHelper.Builder("", $"layui-icon-social {m.Icon}", "").ToString();
                  }), false, "center", 60, false))
                  .AddGridColumn(new GridColumn("更新时间", "lastTime", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      return TimeHelper.FormatTime(m.LastTime);
                  }), false, "center", 120, false))
                  .AddGridColumn(new GridColumn("更新IP", "lastIp", Creat<ThirtPartyOAuthConfig>(m =>
                  {
                      return m.LastIp;
                  }), false, "center", 100, false));

            #region 表格栏操作按钮
            // The Edit, Add and Delete buttons are added only for a signed-in admin whose menus
            // pass CheckMenus for the matching Command-based code. With no principal or no
            // UserModel, none of them appear.
            AuthorizeIdentity<PermissionsAdmin> identity = AuthorizeIHelper.GetPrincipal<PermissionsAdmin>();

            if (identity != null && identity.UserModel != null)
            {
                if (AdminHelper.CheckMenus(identity.UserModel, Command + "Edit").success)
                {
                    // Row-level edit button: the {id} in the URL is filled from the row's ID,
                    // which the Creat selector supplies.
                    grid.AddGridColumnButton(new GridColumnButton("ThirdPartyOAuth_Manager",
                        GridColumnButtonType.IsOpen, "修改", "Edit_ID", Creat<ThirtPartyOAuthConfig>(m =>
                        {
                            return m.ID;
                        }), "edit", Command + "Edit?id={id}", "", false));
                }

                if (AdminHelper.CheckMenus(identity.UserModel, Command + "Add").success)
                {
                    // The toolbar Add opens the add page, whereas Delete below runs as an Ajax
                    // request instead of opening a page.
                    grid.AddGridButton(new GridButton("ThirdPartyOAuth_Manager", GridButtonType.IsOpen, "Add", "添加", Command + "Add", "add"));

                }



                if (AdminHelper.CheckMenus(identity.UserModel, Command + "Delete").success)
                {
                    grid.AddGridButton(new GridButton("ThirdPartyOAuth_ApiManager", GridButtonType.IsAjax, "Delete", "删除", Command + "Delete", "delete"));
                }
            }



            #endregion

            // This test button sits outside the permission checks, so every viewer of the grid
            // gets it. Its URL template carries {value}, filled per row from ThirdPartyType, and
            // names PermissionsAdminOAuthBinder by its type name as the binder.
            grid.AddGridColumnButton(new GridColumnButton(GridColumnButtonType.IsOpen, "测试授权", "Test_ID", Creat<ThirtPartyOAuthConfig>(m =>
            {
                return m.ThirdPartyType;
            }), "view", ThirtPartyOAuthFactory.GetAuthorizationUrl("{value}", typeof(PermissionsAdminOAuthBinder).Name), "", false, "center", 80));
            //搜索栏目
            grid.AddGridSearch(new GridSearch(DoNetControl.DropDownList, true, "ThirdPartyType", "第三方平台", "", 0,
                ThirtPartyOAuthFactory.GetSupportAuths()));


            return grid;
        }


        /// <summary>
        /// 获取表单验证
        /// </summary>
        /// <returns></returns>
        public static FormValidator GetFormValidator(string thirdPartyType, string groupName)
        {
            // The validator key includes the platform type, so each type gets its own form. Insert
            // and Update pass "1" as groupName, which goes to SetGroup.
            var form_inputvalidator = UIContextBase.SimpleFormValidator("基本信息", Command + $"GetFormValidator_{thirdPartyType}")
                .SetGroup(groupName)
                .AddFormValidatorItem(op =>
                {
                    // The Strlen range "0" to int.MaxValue accepts an empty selection; Insert and
                    // Update then refuse an empty or unknown type.
                    op.Creat<ThirtPartyOAuthConfig>("平台", m => m.ThirdPartyType, DoNetControl.DropDownList)
                        .SetDefaultValue(thirdPartyType ?? "")
                        .SetParam(ThirtPartyOAuthFactory.GetSupportAuths())
                        .SetOnShow("请选择平台", "请选择平台", "请选择平台")
                        .SetInputValidator(new InputValidator(FormValidType.Strlen, "0",
                            int.MaxValue.ToString(), "请选择平台"));
                });

            // Name, Icon, the platform-specific fields and the callback URL are added only for a
            // supported type. For a null, empty or unknown type the form holds just the platform
            // dropdown, so Check has nothing else to validate.
            if (ThirtPartyOAuthFactory.GetSupportAuths().ContainsKey(thirdPartyType ?? ""))
            {
                form_inputvalidator.AddFormValidatorItem(op =>
                    {
                        // Name is required and capped at 20 characters. The Strlen range "1" to
                        // "20" rejects an empty entry, unlike the dropdown above.
                        op.Creat<ThirtPartyOAuthConfig>("平台名称", m => m.Name, DoNetControl.文本框)
                            .SetDefaultValue("")
                            .SetOnShow("请输入平台名称", "请输入平台名称", "平台名称不能留空")
                            .SetInputValidator(new InputValidator(FormValidType.Strlen, "1",
                                "20", "平台名称请输入20字符以内"));
                    })
                    .AddFormValidatorItem(op =>
                    {
                        op.Creat<ThirtPartyOAuthConfig>("平台Logo", m => m.Icon, DoNetControl.IsIcon)
                            .SetDefaultValue("")
                            .SetOnShow("请选择平台Logo", "请选择平台Logo", "请选择平台Logo")
                            .SetInputValidator(new InputValidator(FormValidType.Strlen, "1",
                                "50", "平台Logo请输入50字符以内"));
                    });
                // The factory adds whatever fields the chosen platform needs. They land between
                // the common fields and the callback URL, so their place on the form follows the
                // order of these calls.
                ThirtPartyOAuthFactory.UpdateFormValidator(thirdPartyType, form_inputvalidator);
                form_inputvalidator.AddFormValidatorItem(op =>
                {
                    // Uses the plain name CallBackUrl rather than a model member. Its default is
                    // the site root joined to the factory's callback path for this type, with the
                    // {OAuthBinder} placeholder text left for the admin to replace.
                    op.Creat("回调地址", "CallBackUrl", DoNetControl.IsInputCopy).SetDefaultValue(Common.GetRootUrl()
                        + ThirtPartyOAuthFactory.GetCallbackUrl(thirdPartyType, "{OAuthBinder}    这里的{OAuthBinder} 要替换成对应的绑定方法的标识"));
                });
            }

            return form_inputvalidator;

        }



        #endregion


        #region 操作方法

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void RemoveCache()
        {
            // Clears by prefix; this must run after each successful write, or the per-ID entries
            // and the cached platform lists keep serving old values.
            CacheHelper.RemoveStart(Command + "_");
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model">目标模型实例</param>
        /// <returns>ResultModel</returns>
        public static ResultModel Insert(ThirtPartyOAuthConfig model)
        {
            // Kept as the return value only when the model is null, because the else branch
            // replaces it with the result of Check.
            ResultModel result = new ResultModel(Command);
            if (model == null)
            {
                result.Set(false, 1000, "获取信息失败！");
            }
            else
            {
                // The form is rebuilt from the incoming ThirdPartyType, so an unsupported type
                // passes Check with only the dropdown rule applied and is stopped by the explicit
                // support test below.
                result = GetFormValidator(model.ThirdPartyType, "1").Check(model);
                if (result.success)
                {
                    // Re-applies the Command to the result that Check returned before the business
                    // checks reuse it for their messages.
                    result.Set(Command);
                    if (!ThirtPartyOAuthFactory.GetSupportAuths().ContainsKey(model.ThirdPartyType ?? ""))
                    {
                        result.Set(false, 10001, "请选择平台", "ThirdPartyType");
                    }
                    else if (GetModelbyType(model.ThirdPartyType) != null)
                    {
                        // Only one config per platform: an existing row with the same
                        // ThirdPartyType blocks the insert, and nothing is written.
                        result.Set(false, 1001, "该平台配置信息已经添加，请勿重复添加！");

                    }
                    else
                    {
                        // The add and last-modified stamps start out equal, so a new row shows its
                        // creation time and IP in the grid's update columns.
                        model.AddIp = IPUrlHelper.GetIP();
                        model.AddTime = DateTime.Now;
                        model.LastTime = model.AddTime;
                        model.LastIp = model.AddIp;

                        // The service returns the new ID. A value of 0 or less counts as failure,
                        // and the cache is then left untouched.
                        model.ID = ThirtPartyOAuthConfigServices.Insert(model);
                        if (model.ID > 0)
                        {
                            RemoveCache();
                            result.Set(true, 1002, "操作成功！", model);
                        }
                        else
                            result.Set(false, 1003, "操作失败！");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model">目标模型实例</param>
        /// <returns>ResultModel</returns>
        public static ResultModel Update(ThirtPartyOAuthConfig model)
        {
            ResultModel result = new ResultModel(Command);
            if (model == null)
            {
                result.Set(false, 1000, "获取信息失败！");
            }
            else
            {
                // Validation uses the incoming model's ThirdPartyType, which may differ from the
                // type of the stored row loaded below.
                result = GetFormValidator(model.ThirdPartyType, "1").Check(model);
                if (result.success)
                {
                    result.Set(Command);

                    // Read straight from storage rather than from GetModelbyCache, so the values
                    // being overwritten are the current ones.
                    ThirtPartyOAuthConfig updatemodel = GetModelbyId(model.ID);
                    if (updatemodel == null)
                        result.Set(false, 2001, "未找到该平台配置信息！");
                    else if (!ThirtPartyOAuthFactory.GetSupportAuths().ContainsKey(model.ThirdPartyType ?? ""))
                        result.Set(false, 10001, "请选择平台", "ThirdPartyType");
                    else
                    {
                        // Only members that appear as items on this type's form are copied from
                        // model onto the stored row. Fields outside the form keep their stored
                        // values.
                        UI.SetChangeValue(updatemodel, model, GetFormValidator(model.ThirdPartyType, "1").GetFormValidatorItemArray());
                        // Set after the copy, so form values cannot overwrite the last-modified
                        // stamps.
                        updatemodel.LastTime = DateTime.Now;
                        updatemodel.LastIp = IPUrlHelper.GetIP();

                        // The stored row, not the incoming model, is what gets saved, and it is
                        // also returned in the result on success.
                        if (ThirtPartyOAuthConfigServices.Update(updatemodel))
                        {
                            RemoveCache();
                            result.Set(true, 2004, "操作成功！", updatemodel);
                        }
                        else
                            result.Set(false, 2005, "操作失败！");
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">目标数据的ID</param>
        /// <returns>操作结果</returns>
        public static ResultModel DeletebyId(long id)
        {
            ResultModel result = new ResultModel(Command);

            // There is no existence check here. The service's boolean alone decides success, and
            // the cache is cleared only when it returns true.
            if (ThirtPartyOAuthConfigServices.DeletebyId(id))
            {
                RemoveCache();
                result.Set(true, 3002, "操作成功！");
            }
            else
                result.Set(false, 3003, "操作失败！");

            return result;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="idlist">目标数据的ID</param>
        /// <returns>操作结果</returns>
        public static ResultModel DeleteList(IList<long> idlist)
        {
            ResultModel result = new ResultModel(Command);
            // A null or empty list is rejected with code 3000 before the service is called.
            if (idlist == null || idlist.Count == 0)
                result.Set(false, 3000, "请选择要删除的信息！");
            else if (ThirtPartyOAuthConfigServices.DeleteList(idlist))
            {
                RemoveCache();
                // Success here reports code 0, while DeletebyId reports 3002.
                result.Set(true, 0, "操作成功！");
            }
            else
                result.Set(false, 3003, "操作失败！");

            return result;
        }
        #endregion

        #region 获取数据
        /// <summary> 
        /// 通过ID查找一条信息
        /// </summary> 
        public static ThirtPartyOAuthConfig GetModelbyId(long ID)
        {
            // Reads storage directly, bypassing the per-ID cache.
            return ThirtPartyOAuthConfigServices.GetModelbyId(ID);
        }

        /// <summary>
        /// 从缓存中获取目标信息
        /// </summary>
        /// <param name="ID">要查询的信息编号</param>
        public static ThirtPartyOAuthConfig GetModelbyCache(long ID)
        {
            // Cache-aside by ID: on a miss it loads from storage and caches only a found model. An
            // ID with no row therefore goes to storage on every call.
            ThirtPartyOAuthConfig model = (ThirtPartyOAuthConfig)CacheHelper.Get(Command + "_Cache_" + ID);
            if (model == null)
            {
                model = GetModelbyId(ID);
                if (model != null)
                {
                    CacheHelper.Set(Command + "_Cache_" + ID, model);
                }
            }
            return model;
        }

        /// <summary> 
        /// 通过TYPE查找到某一平台的配置信息
        /// </summary> 
        public static ThirtPartyOAuthConfig GetModelbyType(string thirdPartyType)
        {
            // Fetches at most one row of this type, ordered by ID ascending. If several rows share
            // the type, the one with the lowest ID is returned, and null means none exists.
            var list = GetAllList(1, m => m.ThirdPartyType == thirdPartyType, m => m.ID, false);
            return list != null && list.Count > 0 ? list[0] : null;
        }

        /// <summary> 
        /// 查询单页列表数据
        /// </summary>
        /// <param name="pageSize">页码容量</param>
        /// <param name="pageIndex">当前页数</param> 
        /// <param name="doCount">查询到几条满足条件的信息</param>
        /// <param name="linqOrder">排序条件，为空时默认ID</param>
        /// <param name="isDesc">是否降序，默认升序</param>
        /// <param name="linqWhere">搜索条件表达式</param>   
        public static IList<ThirtPartyOAuthConfig> GetAllList(int pageSize, int pageIndex, out long doCount, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>> linqOrder = null, bool isDesc = false, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> linqWhere = null)
        {
            // This and the following GetAllList overloads and GetCount pass straight through to
            // MySystemDataServiceBase, with no caching or extra filtering added here.
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, isDesc, linqWhere);
        }

        /// <summary> 
        /// 查询单页列表数据
        /// </summary>
        /// <param name="pageSize">页码容量</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="doCount">查询到几条满足条件的信息</param>
        /// <param name="linqOrder">排序条件字典(排序条件=>是否降序)，为空时默认ID</param>
        /// <param name="linqWhere">搜索条件表达式</param>  
        public static IList<ThirtPartyOAuthConfig> GetAllList(int pageSize, int pageIndex, out long doCount, Dictionary<System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>>, bool> linqOrder, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> linqWhere = null)
        {
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(pageSize, pageIndex, out doCount, linqOrder, linqWhere);
        }

        /// <summary> 
        /// 查询多条列表数据
        /// </summary>
        /// <param name="count">查询信息条数，0或负数则不限制</param>
        /// <param name="linqOrder">排序条件</param>
        /// <param name="isDesc">是否降序，默认升序</param>
        /// <param name="linqWhere">搜索条件表达式</param>  
        public static IList<ThirtPartyOAuthConfig> GetAllList(int count = 0, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> linqWhere = null, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>> linqOrder = null, bool isDesc = false)
        {
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(count, linqWhere, linqOrder, isDesc);
        }

        /// <summary> 
        /// 查询多条列表数据
        /// </summary>
        /// <param name="count">查询信息条数，0或负数则不限制</param>
        /// <param name="linqOrder">排序条件字典(排序条件=>是否降序)，为空时默认ID</param>
        /// <param name="linqWhere">搜索条件表达式</param>  
        public static IList<ThirtPartyOAuthConfig> GetAllList(int count, System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> linqWhere, Dictionary<System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>>, bool> linqOrder)
        {
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetAllList(count, linqWhere, linqOrder);
        }

        /// <summary>
        /// 条件查询总数量
        /// </summary>
        /// <param name="linqWhere">搜索条件表达式</param>  
        public static long GetCount(System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, bool>> linqWhere = null)
        {
            return MySystemData.MySystemDataServiceBase<ThirtPartyOAuthConfig>.GetCount(linqWhere);
        }
        #endregion




        /// <summary>
        /// 获取平台键值对缓存
        /// </summary>
        public static Dictionary<string, string> GetDictionarybyCache()
        {
            // Maps ThirdPartyType to Name. ToDictionary throws if two rows share a ThirdPartyType
            // or one has a null type, so it relies on the one-per-platform rule that Insert
            // enforces.
            Dictionary<string, string> list = (Dictionary<string, string>)CacheHelper.Get(Command + "_GetDictionarybyCache");
            if (list == null)
            {
                // A count of 0 means no limit, per GetAllList's contract, and the filter ID > 0
                // keeps every saved row. If the query yields null, the ?. leaves list null, and
                // null is returned without being cached.
                list = GetAllList(0,
                    m => m.ID > 0, new Dictionary<System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>>, bool>()
                    {
                        {model=>model.ID,false}
                    })?.ToDictionary(x => x.ThirdPartyType, x => x.Name);
                if (list != null)
                {
                    CacheHelper.Set(Command + "_GetDictionarybyCache", list);
                }
                return list;
            }
            else
            {
                return list;
            }
        }


        /// <summary>
        /// 获取平台模型对象组
        /// </summary>
        public static IList<ThirtPartyOAuth> GetThirtPartyOAuthbyCache()
        {
            // Cached separately from the dictionary, under its own Command-prefixed key, and
            // cleared by the same RemoveCache call.
            IList<ThirtPartyOAuth> list = (IList<ThirtPartyOAuth>)CacheHelper.Get(Command + "_GetThirtPartyOAuthbyCache");
            if (list == null)
            {
                // Each entry copies type, name and icon with AuthorizationUrl left empty, so any
                // caller that needs a URL has to fill it in. A null query result is returned as
                // null and not cached.
                list = GetAllList(0,
                    m => m.ID > 0, new Dictionary<System.Linq.Expressions.Expression<Func<ThirtPartyOAuthConfig, object>>, bool>()
                    {
                        {model=>model.ID,false}
                    })?.Select(x => new ThirtPartyOAuth()
                    {
                        ThirdPartyType = x.ThirdPartyType,
                        Name = x.Name,
                        Icon = x.Icon,
                        AuthorizationUrl = ""
                    }).ToList();

                if (list != null)
                {
                    CacheHelper.Set(Command + "_GetThirtPartyOAuthbyCache", list);
                }
                return list;
            }
            else
            {
                return list;
            }
        }
    }
}
