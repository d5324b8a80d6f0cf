using System.Reflection;

namespace Daldevel.Utils
{
    /// <summary>
    /// Copies values between objects.
    /// </summary>
    public static class MapObjectUtils
    {
        /// <summary>
        /// Copies every public readable property of <paramref name="source"/> to the writable property of the same
        /// name and a compatible type on <paramref name="target"/>.
        /// </summary>
        public static void Map(object source, object target)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                PropertyInfo destination = target.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (destination == null || !destination.CanWrite || destination.GetIndexParameters().Length > 0 || !destination.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }
                destination.SetValue(target, property.GetValue(source, null), null);
            }
        }
    }
}
