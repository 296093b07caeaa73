/*
 * Declares a class attribute that can be applied several times to one class; each instance holds a
 * tag name and a control type, both set by the constructor.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspChildControlTypeAttribute : Attribute {
        public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType) {
            TagName = tagName;
            ControlType = controlType;
        }

        [NotNull]
        public string TagName { get; }

        [NotNull]
        public Type ControlType { get; }
    }
}
