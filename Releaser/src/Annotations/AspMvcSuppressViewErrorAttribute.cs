/*
 * Defines a sealed attribute with no members that can be applied to classes and methods.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSuppressViewErrorAttribute : Attribute { }
}
