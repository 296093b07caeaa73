using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace SerializeHelper
{
    /// <summary>
    /// Lets a BinaryFormatter create only the expected type and the types its serialized fields name;
    /// any other type in the data stops the deserialization
    /// </summary>
    internal sealed class ExpectedTypesBinder : SerializationBinder
    {
        private readonly HashSet<Type> _allowedTypes = new HashSet<Type>();

        public ExpectedTypesBinder(Type expectedType)
        {
            Allow(expectedType);
        }

        private void Allow(Type type)
        {
            // Add returns false for a type already seen, which stops the walk on cyclic or
            // self-referencing field types.
            if (type == null || !_allowedTypes.Add(type))
                return;

            Allow(type.GetElementType());
            foreach (var argument in type.GetGenericArguments())
                Allow(argument);

            // DeclaredOnly returns only the fields a type declares itself, so base types are
            // walked to reach inherited private fields.
            for (var declaringType = type; declaringType != null; declaringType = declaringType.BaseType)
                foreach (var field in declaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        Allow(field.FieldType);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // A name that cannot be resolved gives null and is refused like a type that is not
            // allowed.
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !_allowedTypes.Contains(type))
                throw new SerializationException("Unexpected type in the data: " + typeName);

            return type;
        }
    }
}
