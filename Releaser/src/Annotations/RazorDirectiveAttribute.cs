/*
 * Defines an assembly attribute that can be repeated; each instance stores one directive string
 * given to its constructor.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorDirectiveAttribute : Attribute {
        public RazorDirectiveAttribute([NotNull] string directive) {
            Directive = directive;
        }

        [NotNull]
        public string Directive { get; }
    }
}
