/*
 * Defines a method attribute with no members, marked obsolete so that any use raises a warning
 * naming its replacement.
 */
using System;

namespace Releaser.Annotations {
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TerminatesProgramAttribute : Attribute { }
}
