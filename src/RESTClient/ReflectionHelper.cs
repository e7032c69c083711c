using System.Reflection;

namespace RESTClient
{
    /// <summary>
    /// Lookups use the default binding of Type.GetProperty and Type.GetField. Only public members
    /// match, names are case-sensitive, and a null obj throws NullReferenceException.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Checks if the specified object contains a property with the specified name
        /// </summary>
        /// <param name="obj">Object in which the property has to be found</param>
        /// <param name="propertyName">Name of the property that needs to be found</param>
        /// <returns><value>true</value> if the property is found else <value>false</value></returns>
        public static bool HasProperty(object obj, string propertyName)
        {
            // Returns true only when a public property with exactly this name exists. An ambiguous
            // name throws AmbiguousMatchException instead of returning false.
            return GetProperty(obj, propertyName) != null ? true : false;
        }

        /// <summary>
        /// Finds the property in the specified object.
        /// </summary>
        /// <param name="obj">Object in which the property has to be found</param>
        /// <param name="propertyName">Name of the property that needs to be found</param>
        /// <returns>Returns <code>PropertyInfo</code> of the property that is found else returns <code>null</code></returns>
        public static PropertyInfo GetProperty(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName);
        }

        /// <summary>
        /// Checks if the specified object contains a field with the specified name
        /// </summary>
        /// <param name="obj">Object in which the field has to be found</param>
        /// <param name="fieldName">Name of the field that needs to be found</param>
        /// <returns><value>true</value> if the field is found else <value>false</value></returns>
        public static bool HasField(object obj, string fieldName)
        {
            // Fields and properties are checked separately. The backing field of an auto-property
            // is not public, so HasField returns false for it.
            return GetField(obj, fieldName) != null ? true : false;
        }

        /// <summary>
        /// Finds the field in the specified object.
        /// </summary>
        /// <param name="obj">Object in which the field has to be found</param>
        /// <param name="fieldName">Name of the field that needs to be found</param>
        /// <returns>Returns <code>FieldInfo</code> of the field that is found else returns <code>null</code></returns>
        public static FieldInfo GetField(object obj, string fieldName)
        {
            return obj.GetType().GetField(fieldName);
        }
    }
}
