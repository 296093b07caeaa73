/*
 * Defines a sealed attribute with no members that can be applied to properties and parameters.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(
        AttributeTargets.Property |
        AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }
}
