using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EasDataTransfer.DTO.Common;

namespace Releaser.Helper
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Shows a failed result as an error box, and a successful one only when showSuccess is
        /// set; returns whether the result was successful.
        /// </summary>
        public static bool ValidateOpResult(this OperationResult opResult, bool showSuccess)
        {
            if (!opResult.Successful)
                ThreadingHelper.ShowDxMessageBox(opResult.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            else if (showSuccess)
                ThreadingHelper.ShowDxMessageBox(opResult.ShortMessage ?? "Done", "Success", MessageBoxButton.OK);
            return opResult.Successful;
        }

        /// <summary>
        /// Joins both sequences on their keys; a key found on one side only is passed with the
        /// default value for the other side.
        /// </summary>
        public static IEnumerable<TResult> FullOuterJoin<TLeft, TRight, TKey, TResult>(this IEnumerable<TLeft> left, IEnumerable<TRight> right, Func<TLeft, TKey> leftKey, Func<TRight, TKey> rightKey, Func<TLeft, TRight, TKey, TResult> resultSelector)
        {
            var leftLookup = left.ToLookup(leftKey);
            var rightLookup = right.ToLookup(rightKey);
            var keys = leftLookup.Select(x => x.Key).Union(rightLookup.Select(x => x.Key));
            return from key in keys
                   from leftItem in leftLookup[key].DefaultIfEmpty()
                   from rightItem in rightLookup[key].DefaultIfEmpty()
                   select resultSelector(leftItem, rightItem, key);
        }
    }
}
