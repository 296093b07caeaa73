/*
 * Defines an attribute that can be repeated on assemblies, properties and fields; it stores one
 * format string given to the constructor and exposes it read-only as Format.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute {
        public AspMvcMasterLocationFormatAttribute([NotNull] string format) {
            Format = format;
        }

        [NotNull]
        public string Format { get; }
    }
}
