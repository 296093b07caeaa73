/*
 * Defines a sealed attribute with no members that can be applied to methods and properties.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class AspDataFieldAttribute : Attribute { }
}
