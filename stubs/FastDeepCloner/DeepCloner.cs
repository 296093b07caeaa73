// Stand-in for FastDeepCloner, which no package registry serves: only the members Releaser calls, handed on to
// DeepCloner (Force.DeepCloner).
using Force.DeepCloner;

namespace FastDeepCloner
{
    /// <summary>Which members a clone copies.</summary>
    public enum FieldType
    {
        PropertyInfo
    }

    public static class DeepCloner
    {
        /// <summary>
        /// A deep copy of the object graph. DeepCloner copies every field, which includes the
        /// backing fields of all properties.
        /// </summary>
        public static T Clone<T>(T objectToBeCloned, FieldType fieldType = FieldType.PropertyInfo) => objectToBeCloned.DeepClone();
    }
}
