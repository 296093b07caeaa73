namespace FileManagementHelper.Helper
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Reads properties by name, non-public ones included.
    /// </summary>
    public static class ReflectionHelper
    {
        public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            // Instance and static members are both searched; a name that matches more than one
            // property throws AmbiguousMatchException.
            return type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public static object GetPropertyValue(object obj, PropertyInfo propertyInfo)
        {
            // A null propertyInfo gives null; obj may be null only for a static property.
            return propertyInfo?.GetValue(obj);
        }
    }
}
