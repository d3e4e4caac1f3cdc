/*
 * Adds an extension method that turns a value into display text taken from its
 * DescriptionAttribute.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ralsavo.woa.winrt.utils
{
public static class EnumConvert
{
    /// <summary>
    /// Returns the Description attribute text. Without one it returns the member name.
    /// </summary>
    public static string ToDescription<T>(this T value)
    {
        Type type = typeof (T);
        // The value must be a single named member. A combined flags value or an undefined number
        // formats to text that names no field, so GetField returns null and the next call throws
        // NullReferenceException.
        FieldInfo field = type.GetField(value.ToString());
        var objs = field.GetCustomAttributes(typeof (DescriptionAttribute), true);
        DescriptionAttribute attribute = objs.FirstOrDefault() as DescriptionAttribute;
        if (attribute != null)
        {
            return attribute.Description;
        }
        else
        {
            return value.ToString();
        }
    }
}
}
