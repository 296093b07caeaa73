/*
 * Defines a sealed attribute with no members that can be applied only to properties.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemBindingOfItemsControlAttribute : Attribute { }
}
