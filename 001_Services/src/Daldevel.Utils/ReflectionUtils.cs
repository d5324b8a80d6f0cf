using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>
        /// Name of the method behind a delegate ("Type.Method"); for a lambda, the name of the method that declared it.
        /// </summary>
        public static string ExtractDelegateMethodName(Delegate value)
        {
            if (value == null || value.Method == null)
            {
                return string.Empty;
            }
            MethodInfo method = value.Method;
            string name = method.Name;
            // Compiler-generated lambdas are named "<Outer>b__0_1"; keep the outer method name.
            if (name.StartsWith("<", StringComparison.Ordinal))
            {
                int end = name.IndexOf('>');
                if (end > 1)
                {
                    name = name.Substring(1, end - 1);
                }
            }
            Type type = method.DeclaringType;
            while (type != null && type.Name.StartsWith("<", StringComparison.Ordinal))
            {
                type = type.DeclaringType;
            }
            return type == null ? name : type.Name + "." + name;
        }

        private static PropertyInfo FindProperty(object target, string propertyName)
        {
            if (target == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            return target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// Value of a public property by name, null when there is no such property.
        /// </summary>
        public static object GetPropertyValue(object target, string propertyName)
        {
            PropertyInfo property = FindProperty(target, propertyName);
            return property == null || !property.CanRead ? null : property.GetValue(target, null);
        }

        /// <summary>
        /// Sets a public property by name, converting the value to the property type; false when it cannot be set.
        /// </summary>
        public static bool SetPropertyValue(object target, string propertyName, object value)
        {
            PropertyInfo property = FindProperty(target, propertyName);
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object converted = value;
            if (value != null && !type.IsInstanceOfType(value))
            {
                if (type.IsEnum)
                {
                    converted = value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
                }
                else
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(type);
                    converted = value is string && converter.CanConvertFrom(typeof(string))
                        ? converter.ConvertFromInvariantString((string)value)
                        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            property.SetValue(target, converted, null);
            return true;
        }
    }
}
