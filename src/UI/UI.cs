/*
 * Moves values between posted form fields, model objects and FormValidator items, using reflection
 * on each property named by an item. GetPostValue reads each posted field, converts it with
 * TryConvert and writes it to the model. SetChangeValue copies the same set of properties from one
 * model to another, so an edit updates only the fields the form exposes. Items with an empty Name,
 * properties that are missing or not writable, and values that fail to convert are skipped without
 * raising an error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Lanravia
{
    /// <summary>
    /// 表单与模型之间取值赋值
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// 按表单项从提交的字段给模型属性赋值(只处理提交了的字段,复选框组的多个值以逗号连接)
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="items">表单项</param>
        public static void GetPostValue(object model, IEnumerable<UIContextBase.FormValidatorItem> items)
        {
            if (model == null || items == null)
            {
                return;
            }
            foreach (var item in items.Where(x => x != null && !string.IsNullOrEmpty(x.Name)))
            {
                // The property is resolved on the runtime type of model, so properties declared
                // only on a derived class are found too.
                PropertyInfo property = model.GetType().GetProperty(item.Name);
                // A null from PostHelper.Get is skipped below and leaves the property as it was;
                // an empty string still goes on to conversion.
                string value = PostHelper.Get(item.Name, null);
                if (property == null || !property.CanWrite || value == null)
                {
                    continue;
                }
                // If conversion fails, the property keeps its old value and no error is reported.
                if (TryConvert(value, property.PropertyType, out object result))
                {
                    property.SetValue(model, result);
                }
            }
        }

        /// <summary>
        /// 把表单项对应的属性从 source 复制到 target(不是模型属性的表单项跳过)
        /// </summary>
        /// <param name="target">被修改的模型</param>
        /// <param name="source">新值</param>
        /// <param name="items">表单项</param>
        public static void SetChangeValue<T>(T target, T source, IEnumerable<UIContextBase.FormValidatorItem> items)
        {
            if (target == null || source == null || items == null)
            {
                return;
            }
            foreach (var item in items.Where(x => x != null && !string.IsNullOrEmpty(x.Name)))
            {
                // Both lookups use runtime types, so target and source may be different subclasses
                // of T as long as each has the named property.
                PropertyInfo property = target.GetType().GetProperty(item.Name);
                PropertyInfo sourceProperty = source.GetType().GetProperty(item.Name);
                // The copy runs only if the source property's type is assignable to the target's.
                // For example, int into int? is copied, but int? into int is skipped.
                if (property == null || sourceProperty == null || !property.CanWrite || !sourceProperty.CanRead || !property.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                {
                    continue;
                }
                // Properties not named by any item are never touched, so fields outside the form
                // keep the target's values.
                property.SetValue(target, sourceProperty.GetValue(source));
            }
        }

        /// <summary>
        /// 字符串转为属性类型
        /// </summary>
        private static bool TryConvert(string value, Type type, out object result)
        {
            result = null;
            // realType differs from type only for Nullable<T>, where conversion targets the
            // underlying type.
            Type realType = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (realType == typeof(string))
                {
                    // Strings are taken exactly as posted, without trimming, even when empty.
                    result = value;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    // 空值只能赋给可空类型
                    return realType != type;
                }
                else if (realType == typeof(bool))
                {
                    // A checkbox group posts its values joined by commas, and the result is true
                    // if any of them is "true", "1" or "on" (case-insensitive). So "0,on" gives
                    // true, while "0" or "off" gives false.
                    result = value.Split(',').Any(x => x.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || x.Trim() == "1" || x.Trim().Equals("on", StringComparison.OrdinalIgnoreCase));
                }
                else if (realType.IsEnum)
                {
                    // Enum names match case-insensitively, and Enum.Parse also accepts a numeric
                    // string.
                    result = System.Enum.Parse(realType, value.Trim(), true);
                }
                else if (realType == typeof(Guid))
                {
                    result = Guid.Parse(value.Trim());
                }
                else
                {
                    // Other types go through Convert.ChangeType with the invariant culture, so
                    // "1.5" reads as one and a half whatever the server culture is, while "1.5"
                    // for an int property fails.
                    result = Convert.ChangeType(value.Trim(), realType, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception)
            {
                // Any parse or cast exception, such as FormatException, OverflowException or
                // InvalidCastException, becomes a false result with result left null.
                return false;
            }
        }
    }
}
