/*
 * Extension methods for the EF configuration calls inside ModelCreating, plus a shared Unicode
 * setting. IsUnicode only affects string properties. HasDefaultValue stores a value as a column
 * annotation, which MySystemDataSchema reads by this name to write a DEFAULT clause.
 */
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Lanravia.MySystemData
{
    /// <summary>
    /// 数据表结构配置的扩展方法
    /// </summary>
    public static class MySystemDataServiceInit
    {
        /// <summary>
        /// 默认值在列注解中的名称,建表时由 MySystemDataSchema 读取
        /// </summary>
        public const string DefaultValueAnnotation = "DefaultValue";

        /// <summary>
        /// 是否使用Unicode,只对字符串字段有效,其他字段原样返回
        /// </summary>
        public static TConfig IsUnicode<TConfig>(this TConfig property, bool isUnicode) where TConfig : PrimitivePropertyConfiguration
        {
            (property as StringPropertyConfiguration)?.IsUnicode(isUnicode);
            // Other property configurations are returned unchanged, so the call can sit in any
            // fluent chain.
            return property;
        }

        /// <summary>
        /// 字段默认值(建表时写入 DEFAULT)
        /// </summary>
        public static TConfig HasDefaultValue<TConfig>(this TConfig property, object value) where TConfig : PrimitivePropertyConfiguration
        {
            // MySystemDataSchema formats the stored value for SQL, e.g. true gives DEFAULT TRUE
            // and a DateTime gives a quoted timestamp.
            property.HasColumnAnnotation(DefaultValueAnnotation, value);
            return property;
        }
    }
}

namespace Lanravia.DBLibrary
{
    /// <summary>
    /// 数据库公共设置
    /// </summary>
    public abstract class MyDataHelperAbstract
    {
        /// <summary>
        /// 字符串字段是否使用Unicode
        /// </summary>
        public static bool IsUnicode { get; } = true;
    }
}
