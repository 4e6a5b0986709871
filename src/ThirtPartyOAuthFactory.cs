/*
 * Builds the oauth route paths and uses reflection to find every concrete OAuthBinderBase subclass
 * and IOAuthFactory implementation. It creates one instance of each and caches each list under a
 * key derived from its config manager's Command. Binders are keyed by class name, the same name
 * OAuthBinderBase.Bind uses to load its config, and factories are keyed by their Key.
 * GetSupportBinderAuths checks a binder name against that dictionary before attaching
 * authorization paths to the platform list.
 */
using Lanravia.BLL;
using Lanravia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanravia
{
    public class ThirtPartyOAuthFactory
    {
        /// <summary>
        /// 第三方授权路由
        /// </summary>
        public const string ThirtPartyOAuthRoutePrefix = "oauth";

        /// <summary>
        /// 获取第三方授权地址
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="oauthBinder"></param>
        /// <returns></returns>
        public static string GetAuthorizationUrl(string thirdpartyType, string oauthBinder)
        {
            // With thirdpartyType "demo" and oauthBinder "PermissionsAdminOAuthBinder", this gives
            // "/oauth/demo/authorization/PermissionsAdminOAuthBinder". The parts are joined as
            // given, without encoding.
            return "/" + ThirtPartyOAuthRoutePrefix + "/" + thirdpartyType + "/authorization/" + oauthBinder;
        }

        /// <summary>
        /// 获取第三方回调地址
        /// </summary>
        /// <param name="thirdpartyType"></param>
        /// <param name="oauthBinder"></param>
        /// <returns></returns>
        public static string GetCallbackUrl(string thirdpartyType, string oauthBinder)
        {
            // This has the same shape as the authorization path, with "callback" as the only
            // different segment.
            return "/" + ThirtPartyOAuthRoutePrefix + "/" + thirdpartyType + "/callback/" + oauthBinder;
        }

        /// <summary>
        /// 获取支持的所有绑定方法,已经自动实例化
        /// </summary> 
        public static IList<OAuthBinderBase> GetOAuthBinders()
        {
            // This key is separate from the factory list's key, so the two lists are cached
            // independently.
            var cachekey = ThirtPartyOAuthBinderConfigManager.Command + "_AllList";
            var list = CacheHelper.Get<IList<OAuthBinderBase>>(cachekey);
            if (list == null)
            {
                list = new List<OAuthBinderBase>();
                try
                {
                    // Any exception while scanning or creating instances is swallowed, and
                    // whatever was added up to that point, possibly an empty list, is returned
                    // without being cached, so the next call scans again.
                    var types = AssemblyHelper.GetItemClassTypes(typeof(OAuthBinderBase));
                    if (types != null)
                    {
                        foreach (var temp in types)
                        {
                            // Interfaces, abstract types and generic types are skipped, so
                            // OAuthBinderBase itself is never created. Every kept type needs a
                            // public parameterless constructor for Activator.CreateInstance.
                            if (!temp.IsInterface && !temp.IsAbstract && !temp.IsGenericType)
                            {
                                list.Add((OAuthBinderBase)Activator.CreateInstance(temp));
                            }
                        }
                    }
                }
                catch { return list; }
                // A scan that finishes is cached even when it found no types. A binder added later
                // appears only after this cache entry is gone.
                if (list != null)
                {
                    CacheHelper.Set(cachekey, list);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取支持的所有绑定方法,Dictionary[绑定方法标识,绑定方法名称]
        /// </summary> 
        public static Dictionary<string, string> GetSupportBinders()
        {
            // Keys are simple class names, so two binder classes with the same name in different
            // namespaces make ToDictionary throw.
            return GetOAuthBinders().ToDictionary(x => x.GetType().Name, x => x.Name);
        }

        /// <summary>
        /// 获取所有工厂，已经自动实例化
        /// </summary>
        public static IList<IOAuthFactory> GetOAuthFactories()
        {
            var list = CacheHelper.Get<IList<IOAuthFactory>>(ThirtPartyOAuthConfigManager.Command + "_AllList");
            if (list == null)
            {
                list = new List<IOAuthFactory>();
                try
                {
                    // This follows the binder scan. An exception while scanning returns the list
                    // built so far and skips the cache write.
                    var types = AssemblyHelper.GetItemClassTypes(typeof(IOAuthFactory));
                    if (types != null)
                    {
                        foreach (var temp in types)
                        {
                            if (!temp.IsInterface && !temp.IsAbstract && !temp.IsGenericType)
                            {
                                list.Add((IOAuthFactory)Activator.CreateInstance(temp));
                            }
                        }
                    }
                }
                catch { return list; }
                if (list != null)
                {
                    CacheHelper.Set(ThirtPartyOAuthConfigManager.Command + "_AllList", list);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取支持的认证,Dictionary[标识,名称]
        /// </summary>
        public static Dictionary<string, string> GetSupportAuths()
        {
            // Every factory Key must be distinct, or ToDictionary throws. Keys are compared
            // case-sensitively here, unlike the lookup in UpdateFormValidator.
            return GetOAuthFactories().ToDictionary(x => x.Key, x => x.Name);
        }

        /// <summary>
        /// 获取指定的 绑定方法的第三方认证及授权地址
        /// </summary>
        public static IList<ThirtPartyOAuth> GetSupportBinderAuths(string binderName)
        {
            // An unknown binder name, or a binder without config, yields an empty list.
            if (GetSupportBinders().ContainsKey(binderName))
            {
                //当前指定绑定方法 的配置
                var config = ThirtPartyOAuthBinderConfigManager.GetModelbyType(binderName);
                if (config != null)
                {
                    //全部第三方认证
                    var thirtPartyOAuthList = ThirtPartyOAuthConfigManager.GetThirtPartyOAuthbyCache();
                    if (thirtPartyOAuthList != null)
                    {
                        foreach (var model in thirtPartyOAuthList)
                        {
                            // Each entry's AuthorizationUrl is overwritten with this binder's
                            // path, so the list reflects the binderName of the latest call.
                            model.AuthorizationUrl = GetAuthorizationUrl(model.ThirdPartyType, binderName);
                        }
                    }

                    // If the manager returns null, null is returned here, unlike the empty list on
                    // the other path.
                    return thirtPartyOAuthList;
                }
            }
            return new List<ThirtPartyOAuth>();
        }

        /// <summary>
        /// 配置第三方认证表单的验证规则
        /// </summary>
        /// <param name="thirdPartyType"></param>
        /// <param name="formValidator"></param>
        public static void UpdateFormValidator(string thirdPartyType, UIContextBase.FormValidator formValidator)
        {
            // The platform key is matched ignoring case, and the first match wins. With no match,
            // formValidator is left unchanged.
            var factory = GetOAuthFactories().FirstOrDefault(x => x.Key.Equals(thirdPartyType, StringComparison.OrdinalIgnoreCase));
            if (factory != null)
            {
                factory.UpdateFormValidator(formValidator);
            }
        }
    }
}
