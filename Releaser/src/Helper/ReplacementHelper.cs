/*
 * Resolves $NAME$ tokens in path settings and can also turn resolved paths back into tokens.
 * ReplaceWildcards first substitutes the built-in date, time, project, version, machine and user
 * tokens, then looks up remaining tokens in the list from GetAllPathVariables, repeating so that
 * variable values which themselves hold tokens are expanded too. ReplaceVariables works the other
 * way, using the profile and system variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EAS.DevExpressGenericDialogs.Helper;
using MoreLinq;
using Releaser.Model.Settings;
using Releaser.ViewModel;

namespace Releaser.Helper
{
    public static class ReplacementHelper
    {
        public static string ReplaceWildcards(this string input, Settings settings)
        {
            // Blank input yields null rather than the input, which callers test as "not set".
            if (string.IsNullOrWhiteSpace(input))
                return null;

            // With the clock at 14:07:09, $TIME$ becomes "14-07" and $TIMELONG$ "14-07-09". Each
            // token needs its closing $, so $DATETIME$ does not touch $DATETIMELONG$. When no
            // version is known the $VERSION$ token is removed.
            var output = input?.Replace("$DATETIME$", DateTime.Now.ToString("yyyyMMdd-HHmm"))
                .Replace("$DATETIMELONG$", DateTime.Now.ToString("yyyyMMdd-HHmmss"))
                .Replace("$DATE$", DateTime.Now.ToString("yyyyMMdd"))
                .Replace("$TIME$", DateTime.Now.ToString("HH-mm"))
                .Replace("$TIMELONG$", DateTime.Now.ToString("HH-mm-ss"))
                .Replace("$PROJECTNAME$", settings.Projectname)
                .Replace("$VERSION$", settings.VersionFromVersionPath?.ToString() ?? settings.CurrentVersion?.ToString())
                .Replace("$MACHINE$", Environment.MachineName)
                .Replace("$USERNAME$", Environment.UserName);

            var all = GetAllPathVariables(settings);
            var regex = new Regex(@"\$(.*?)\$");

            // At most 20 passes; the loop ends early once a pass finds no $...$ token. A token
            // with no matching variable keeps matching, so it stays in the output and every pass
            // runs.
            const int limit = 20;
            var i = 1;
            var preventInfinitLoop = true;
            while (preventInfinitLoop && i <= limit)
            {
                var matches = regex.Matches(output ?? string.Empty)?.Cast<Match>().ToList();
                preventInfinitLoop = matches?.Any() ?? false;
                matches?.ForEach(match =>
                {
                    // Lookup is by exact, case-sensitive name, and the token is replaced as found. A
                    // fixed token that came in through a variable gets its current value, not the
                    // format shown in the list.
                    var possibleVariable = all.FirstOrDefault(x => x.Name == match.Value.Replace("$", string.Empty));
                    if (possibleVariable != null)
                        output = output?.Replace(match.Value ?? string.Empty, possibleVariable.Origin == "Fixed" ? match.Value.ReplaceWildcards(settings) : possibleVariable.Value);
                });
                i++;
            }
            return output;
        }

        public static string ReplaceVariables(this string input, params string[] excludes)
        {
            // Profile variables are taken as a copy from the view model's current settings, so
            // adding system entries leaves the profile unchanged.
            var leftSettings = new ViewModelLocator().Settings?.Settings?.PathVariables?.DeepClone();
            // System variables are added only where the profile has no variable of that name, so
            // the profile wins.
            leftSettings?.AddRange(SettingsHelper.SystemSettings.PathVariables.ExceptBy(leftSettings, x => x.Name));
            if (excludes?.Any() ?? false)
                leftSettings = leftSettings?.Where(x => !excludes.Contains(x.Name)).ToList();

            if (leftSettings != null && leftSettings.Any() && !string.IsNullOrWhiteSpace(input))
                leftSettings.ForEach(x=> input=  Regex.Replace(input, Regex.Escape(x.Value), ("$" + x.Name + "$").Replace("$","$$"), RegexOptions.IgnoreCase));
            return input;
        }

        public static List<PathVariable> GetAllPathVariables(Settings settings, bool includeFixed = false)
        {
            // Fixed entries carry a format string or no Value, for display; ReplaceWildcards
            // resolves them itself.
            var all = new List<PathVariable>();

            all.Add(new PathVariable(){
                Name = "DATETIME",
                Description = "Current DateTime",
                Value = "yyyyMMdd-HHmm",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "DATETIMELONG",
                Description = "Current DateTime",
                Value = "yyyyMMdd-HHmmss",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "DATE",
                Description = "Current DateTime",
                Value = "yyyyMMdd",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "TIME",
                Description = "Current Time",
                Value = "HH-mm",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "TIMELONG",
                Description = "Current Time",
                Value = "HH-mm-ss",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "PROJECTNAME",
                Description = "Current project name",
                Origin = "Fixed"
            });
            all.Add(new PathVariable(){
                Name = "VERSION",
                Description = "Current build bersion",
                Origin = "Fixed"
            });

            all.Add(new PathVariable(){
                Name = "MACHINE",
                Description = "Name of the current machine",
                Origin = "Fixed"
            });

            all.Add(new PathVariable(){
                Name = "USERNAME",
                Description = "Name of the user",
                Origin = "Fixed"
            });

            // Profile variables are copied before Origin is set, leaving the profile settings
            // untouched.
            var fromSettings = settings.PathVariables?.DeepClone();
            fromSettings?.ForEach(x=> x.Origin = "Profile");
            if (fromSettings != null) 
                all?.AddRange(fromSettings);

            // System variables whose names already appear, whether fixed or from the profile, are
            // left out.
            var fromSystemSettings = SettingsHelper.SystemSettings.PathVariables?.ExceptBy(all, x=> x.Name).ToList();
            fromSystemSettings?.ForEach(x=> x.Origin = "System");
            if (fromSystemSettings != null) 
                all?.AddRange(fromSystemSettings);
            
            // Sorting by Origin puts Fixed before Profile before System, so when a profile
            // variable shares a fixed name, the lookup in ReplaceWildcards finds the fixed one
            // first.
            return all.OrderBy(x=> x.Origin).ThenBy(x=> x.Name).ToList();
        }
    }
}
