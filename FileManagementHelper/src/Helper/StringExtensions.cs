namespace FileManagementHelper.Helper
{
    using System;
    using System.IO;
    using System.Linq;

    public static class StringExtensions
    {
        /// <summary>
        /// Ends the path with a directory separator unless it already ends with one.
        /// </summary>
        public static string AddTrailingSlashes(this string path)
        {
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// True when the string equals (ordinal) one of the values.
        /// </summary>
        public static bool EqualsAny(this string value, params string[] values)
        {
            return values.Any(x => string.Equals(value, x, StringComparison.Ordinal));
        }

        /// <summary>
        /// Replaces only the first occurrence of search.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            var index = text.IndexOf(search, StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
    }
}
