using System;

namespace Releaser.Annotations {
    /// <summary>
    /// Marker only, with no data: tells code-analysis tools the value is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute { }
}
