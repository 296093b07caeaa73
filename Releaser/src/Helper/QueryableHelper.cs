/*
 * Extension filters for string queries such as file paths: FilterExcludes drops entries matching
 * any exclude, FilterForType keeps entries matching the given types. A "*.ext" entry is a
 * case-insensitive suffix test, any other a case-insensitive substring test; a null or empty list
 * leaves the query unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Releaser.Helper
{
    public static class QueryableHelper
    {
        public static IQueryable<string> FilterExcludes(this IQueryable<string> queryable, IList<string> excludes)
        {
            if (excludes == null || !excludes.Any())
                return queryable;

            // Each exclude adds its own Where, so an entry survives only if it matches none;
            // "*.pdb" becomes ".pdb" and also drops "a.PDB".
            foreach (var excludeString in excludes.Where(x => x.StartsWith("*.")))
            {
                var replace = excludeString.Replace("*","");
                queryable = queryable.Where(x => !x.ToLowerInvariant().EndsWith(replace.ToLowerInvariant()));
            }
            foreach (var excludeString in excludes.Where(x => !x.StartsWith("*.")))
                queryable = queryable.Where(x => !x.ToLowerInvariant().Contains(excludeString.ToLowerInvariant()));

            return queryable;
        }
        public static IQueryable<string> FilterForType(this IQueryable<string> queryable, IList<string> fileTypes)
        {
            if (fileTypes == null || !fileTypes.Any())
                return queryable;

            // Suffixes and substrings form two separate filters, so when both kinds are given an
            // entry must pass both: ["*.dll", "Core"] keeps "Core.dll" and drops "Ui.dll".
            var wildcards = fileTypes.Where(x=> x.StartsWith("*.")).Select(x => x.Replace("*", "")).ToList();
            if (wildcards.Any())
                queryable = queryable.Where(x=> wildcards.Any(y => x.ToLowerInvariant().EndsWith(y.ToLowerInvariant())));

            var includeStrings = fileTypes.Where(x => !x.StartsWith("*.")).ToList();
            if (includeStrings.Any())
                queryable = queryable.Where(x => includeStrings.Any(y => x.ToLowerInvariant().Contains(y.ToLowerInvariant())));

            return queryable;
        }
    }
}
