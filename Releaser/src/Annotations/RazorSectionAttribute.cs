/*
 * Defines an attribute for methods and parameters whose only member is an empty constructor.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class RazorSectionAttribute : Attribute {
        public RazorSectionAttribute() { }
    }
}
