/*
 * Defines a sealed attribute with no members that can be applied only to classes.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlItemsControlAttribute : Attribute { }
}
