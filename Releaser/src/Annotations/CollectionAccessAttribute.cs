/*
 * Defines an attribute for methods, properties and constructors; it keeps one CollectionAccessType
 * value, passed in at construction and exposed read-only.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class CollectionAccessAttribute : Attribute {
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType) {
            CollectionAccessType = collectionAccessType;
        }

        public CollectionAccessType CollectionAccessType { get; }
    }
}
