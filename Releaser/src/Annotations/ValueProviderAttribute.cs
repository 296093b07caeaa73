using System;

namespace Releaser.Annotations {
    /// <summary>
    /// Denotes that some value provider must be used. Allows to specify list of relative values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
                    AllowMultiple = true)]
    public sealed class ValueProviderAttribute : Attribute {
        /// <summary>
        /// NotNull only declares the expectation; the name is stored without a runtime check.
        /// </summary>
        public ValueProviderAttribute([NotNull] string name) {
            Name = name;
        }
        [NotNull]
        public string Name { get; }
    }

    /// <summary>
    /// Marker attribute with no members. It carries meaning only for tools that look for it on a
    /// parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that annotated element should be localized
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute {
        /// <summary>
        /// Initializes new instance of <see cref="LocalizationRequiredAttribute"/>.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) {}

        /// <summary>
        /// Initializes new instance of <see cref="LocalizationRequiredAttribute"/>.
        /// </summary>
        public LocalizationRequiredAttribute(bool required) {
            Required = required;
        }
        /// <summary>
        /// Applying the attribute without arguments sets Required to true.
        /// </summary>
        public bool Required { get; }
    }

    /// <summary>
    /// Marker with no members, limited to classes, structs and interfaces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute {}

    /// <summary>
    /// The attribute is applied to itself with Attribute as the base type. It is repeatable, so one
    /// class can list several required base types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        [NotNull] public Type BaseType { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute {}

    /// <summary>
    /// Indicates a method does not make any observable state changes.
    /// The same as <see cref="System.Diagnostics.Contracts.PureAttribute"/>.
    /// </summary>
    /// <example><code>
    /// [Pure] private int Multiply(int x, int y) =&gt; x * y;
    /// 
    /// public void Foo() {
    ///   const int a = 2, b = 2;
    ///   Multiply(a, b); // Waring: Return value of pure method is not used
    /// }
    /// </code></example>
    /// <seealso href="http://en.wikipedia.org/wiki/Pure_function"/>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute {}

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute {}

    /// <summary>
    /// Repeatable, so several location formats can be attached to one target. The format string is
    /// stored unchanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
                    AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
        public AspMvcAreaMasterLocationFormatAttribute([NotNull] string format) {
            Format = format;
        }
        [NotNull] public string Format { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
                    AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
        public AspMvcAreaPartialViewLocationFormatAttribute([NotNull] string format) {
            Format = format;
        }
        [NotNull] public string Format { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
                    AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute {
        public AspMvcAreaViewLocationFormatAttribute([NotNull] string format) {
            Format = format;
        }
        [NotNull] public string Format { get; }
    }
}
