/*
 * Defines a property attribute that carries a single flag, CreateConstructorReferences, fixed when
 * the attribute is constructed.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AspTypePropertyAttribute : Attribute {
        public bool CreateConstructorReferences { get; }

        public AspTypePropertyAttribute(bool createConstructorReferences) {
            CreateConstructorReferences = createConstructorReferences;
        }
    }
}
