/*
 * Defines a class attribute that can be repeated on one class; it stores one string from its
 * constructor in the read-only Attribute property.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspRequiredAttributeAttribute : Attribute {
        public AspRequiredAttributeAttribute([NotNull] string attribute) {
            Attribute = attribute;
        }

        [NotNull]
        public string Attribute { get; }
    }
}
