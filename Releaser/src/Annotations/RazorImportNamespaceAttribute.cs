/*
 * Defines an assembly attribute that can be repeated; each instance stores one name string passed
 * to its constructor.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute {
        public RazorImportNamespaceAttribute([NotNull] string name) {
            Name = name;
        }

        [NotNull]
        public string Name { get; }
    }
}
