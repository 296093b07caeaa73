/*
 * Defines a sealed attribute with no members that can be applied to properties, fields and
 * parameters.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }
}
