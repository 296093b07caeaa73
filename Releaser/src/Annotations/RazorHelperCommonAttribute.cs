/*
 * Defines a sealed attribute with no members that can be applied only to methods.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : Attribute { }
}
