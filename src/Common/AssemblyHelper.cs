/*
 * Finds by reflection every loaded type that derives from or implements a given type, scanning
 * each non-dynamic assembly of the current AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lanravia
{
    /// <summary>
    /// 程序集反射
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// 应用程序各程序集中派生自(或实现)指定类型的全部类型
        /// </summary>
        public static IList<Type> GetItemClassTypes(Type baseType)
        {
            var list = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
            {
                try
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // When some types fail to load, the exception still holds the ones that
                        // did load, with null in place of the rest; those nulls are dropped.
                        types = e.Types.Where(x => x != null).ToArray();
                    }
                    // The base type itself is excluded, but interfaces and abstract types are
                    // kept, so callers must filter for the types they can instantiate.
                    list.AddRange(types.Where(x => x != baseType && baseType.IsAssignableFrom(x)).ToList());
                }
                catch (Exception)
                {
                    // 缺少依赖、无法读取类型的程序集跳过
                }
            }
            return list;
        }
    }
}
