// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Force.DeepCloner;

namespace EAS.DevExpressGenericDialogs.Helper
{
    public static class Extensions
    {
        /// <summary>The message of the exception and of each inner exception, one per line; null for no exception.</summary>
        public static string GetAllExceptionmessages(this Exception exception)
        {
            if (exception == null) return null;
            var messages = new List<string>();
            var pending = new Queue<Exception>(new[] { exception });
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                messages.Add($"{current.GetType().Name}: {current.Message}");
                if (current is AggregateException aggregate)
                    aggregate.InnerExceptions.ToList().ForEach(pending.Enqueue);
                else if (current.InnerException != null)
                    pending.Enqueue(current.InnerException);
            }
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>The path with a directory separator at its end; null or empty stays as it is.</summary>
        public static string AddTrailingSlashes(this string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/")) return path;
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>The text with only letters, digits, '.' and '_' kept.</summary>
        public static string RemoveSpecialCharacters(this string text) =>
            text == null ? null : new string(text.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '_').ToArray());

        /// <summary>A deep copy of the object graph.</summary>
        public static T DeepClone<T>(this T source) => DeepClonerExtensions.DeepClone(source);

        /// <summary>The process call as one readable line, e.g. for a log.</summary>
        public static string ToExecutionString(this ProcessStartInfo startInfo, string title) =>
            $"{title}: \"{startInfo.FileName}\" {startInfo.Arguments}" +
            (string.IsNullOrEmpty(startInfo.WorkingDirectory) ? "" : $" (in {startInfo.WorkingDirectory})");
    }
}
