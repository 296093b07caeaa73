/*
 * Defines an attribute that can be repeated on assemblies, properties and fields; it holds one
 * format string, set in the constructor and read through Format.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute {
        public AspMvcViewLocationFormatAttribute([NotNull] string format) {
            Format = format;
        }

        [NotNull]
        public string Format { get; }
    }
}
