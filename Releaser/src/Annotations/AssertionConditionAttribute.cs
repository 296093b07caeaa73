/*
 * Defines a parameter attribute that stores the AssertionConditionType passed to its constructor
 * in a read-only property.
 */
using System;

namespace Releaser.Annotations {
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AssertionConditionAttribute : Attribute {
        public AssertionConditionAttribute(AssertionConditionType conditionType) {
            ConditionType = conditionType;
        }

        public AssertionConditionType ConditionType { get; }
    }
}
