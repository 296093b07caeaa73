/*
 * Defines an attribute for properties, fields and parameters that carries a single name string,
 * set by the constructor and read through Name.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Parameter)]
    public sealed class HtmlAttributeValueAttribute : Attribute {
        public HtmlAttributeValueAttribute([NotNull] string name) {
            Name = name;
        }

        [NotNull]
        public string Name { get; }
    }
}
