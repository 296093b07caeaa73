using System.IO;
using System.Linq;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZensaniaDataTransfer.Constants;
using ZensaniaDataTransfer.DTO.Common;
using Releaser.Annotations;
using Releaser.Model.Settings;
using Releaser.Properties;

namespace Releaser.Helper
{
    public static partial class ReplacementHelper
    {
        #region [Methods]

        #region [Path variable]
        /// <summary>
        /// Replaces the specified wildcard pathvariables.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="excludes">excluded variables</param>
        /// <returns></returns>
        /// <exception cref="Releaser.Helper.ExceptionWithOperationResult" />
        [MustUseReturnValue("The change will not be applied."
                 + " Consider to use the .ReplaceVariables() and assign the result.")]
        public static string ReplaceVariables(
            this string input,
            params string[] excludes)
        {
            // Settings are loaded on every call. Excluded names and variables with blank names are
            // skipped. Replace is ordinal and case-sensitive, and it runs in list order.
            var allPathVariables = GetAllPathVariables(SettingsHelper.LoadSettings()).Where(x => excludes?.Contains(x.Name) != true);

            input = allPathVariables.Where(x => !string.IsNullOrWhiteSpace(x.Name)).Aggregate(input, (current, pathVariable) => current.Replace(pathVariable.VariableWildcard,
                pathVariable.Path));

            return input;
        }

        #endregion

        #region [Support]

        /// <summary>
        /// Gets all PathVariables :Values of the PathVariables replace variables inside them. Infinite loops are prevented as well as too high recursion is
        /// </summary>
        /// <exception cref="Releaser.Helper.ExceptionWithOperationResult" />
        /// <returns></returns>
        public static List<PathVariable> GetAllPathVariables(Settings settings, bool includeFixed = false)
        {
            // Caps both the inner and the outer resolution loops at about 10 passes.
            var breakEvery = 10;

            #region [PathVariables]

            // Only the list is copied. The PathVariable objects are shared, so the rewrites below
            // change settings.PathVariables as well.
            var pathvariables = settings.PathVariables.Select(x => x).ToList();

            var varionRefPattern = $@"(\{DynamicVariables.GenericVarPattern})";

            #region [DoubledReferencesCheck]

            // Wildcards are compared case-insensitively. Any duplicate throws and lists the
            // doubled wildcards.
            var doubledReferences = pathvariables.Where(x => pathvariables.Count(y => string.Equals(x.VariableWildcard, y.VariableWildcard, StringComparison.CurrentCultureIgnoreCase)) > 1).Select(x => x.VariableWildcard ).Distinct().ToList();

            if (doubledReferences.Count > 0)
            {
                throw new ExceptionWithOperationResult(OperationResult.Fail(string.Format(ReleaseOperationResultRessource.ErrorDoubledReferences, doubledReferences.ToCsv())));
            }
            #endregion

            var reachedRecursion = 0;

            do
            {
                var emergencyBreak = 0;
                #region [ExecuteTransformation]

                do
                {
                    // Replaces each reference with the path of the variable whose wildcard
                    // matches, ignoring case. References with no match are left as they are.
                    settings.PathVariables.Where(x => CheckForVariables(x.Path, settings.PathVariables) && Regex.IsMatch(x.Path, varionRefPattern))
                            .ToList().ForEach(y => y.Path = Regex.Replace(y.Path, varionRefPattern, match => settings.PathVariables.FirstOrDefault(x => string.Equals(x.VariableWildcard, match.Value, StringComparison.CurrentCultureIgnoreCase))?.Path ?? match.Value));

                    //what to do when pathvariables contain unknown static variables
                    pathvariables.Where(x => CheckForVariables(x.Path, settings.PathVariables)).ToList().ForEach(y => y.Path = Regex.Replace(y.Path, varionRefPattern, match => GetVariableFromLookup(output: out var output, searchVariable: match.Value, allPathVariables: settings.PathVariables)
                                                                                                                                                                                    ? output
                                                                                                                                                                                    : null));
                    if (emergencyBreak > breakEvery)
                    {
                        break;
                    }

                    emergencyBreak++;

                } while (pathvariables.Where(x => x.Name != null).Any(x => CheckForVariables(x.Path, settings.PathVariables)) && emergencyBreak < breakEvery);

                #endregion

                if (reachedRecursion > breakEvery)
                {
                    break;
                }

                reachedRecursion++;
            } while (// resolvers exists on pathvariablepath
               settings.PathVariables.Any(x => CheckForVariables(x.Path, settings.PathVariables)) // continue if variables remain 
                        && reachedRecursion < 10 // break if more than 10 recursion
                        );


            // An outer counter that ends at exactly breakEvery is reported as a possible cyclic
            // reference.
            if (reachedRecursion == breakEvery)
            {
                //might contains cyclical reference
                throw new ExceptionWithOperationResult(OperationResult.Fail(ReleaseOperationResultRessource.ErrorPossibleCyclicReference));
            }

      
            #endregion

            return pathvariables;
        }
        #endregion
        #endregion
    }
}
