/*
 * Defines a sealed attribute for parameters whose only member is an empty constructor.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute {
        public AspMvcModelTypeAttribute() { }
    }
}
