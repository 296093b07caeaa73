/*
 * Tests the ReplaceWildcards string extension: fixed tokens such as $PROJECTNAME$, $VERSION$ and
 * $DATE$, plus named path variables from the profile and from SettingsHelper's system settings,
 * including variables that refer to other variables. The second test adds entries to the shared
 * system list and removes them in a finally block, so later tests in the collection see the list
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// Wildcards and path variables in every path a release step reads. ReplaceWildcards reads the
    /// system settings from SettingsHelper, so the class joins the collection "SettingsHelper".
    /// </summary>
    [Collection("SettingsHelper")]
    public class ReplacementHelperTests
    {
        private static Settings NewSettings() => new Settings
        {
            Projectname = "Demo",
            VersionFromVersionPath = new ModuleVersion("2.3.4.5"),
            CurrentVersion = new ModuleVersion("1.0.0.0")
        };

        [Fact]
        public void FixedTokens_AreReplaced_DateAsTheListSays()
        {
            var settings = NewSettings();
            // The variable list shows each fixed token's format; $DATE$ must give what it shows.
            var listedDateFormat = ReplacementHelper.GetAllPathVariables(settings).Single(x => x.Name == "DATE").Value;
            Assert.Equal("yyyyMMdd", listedDateFormat);
            // The date is taken before and after the call, so a run that crosses midnight still
            // matches one of the two.
            var before = DateTime.Now.ToString(listedDateFormat);

            var result = @"C:\rel\$PROJECTNAME$\$VERSION$\$DATE$".ReplaceWildcards(settings);

            Assert.Contains(result, new[] { before, DateTime.Now.ToString(listedDateFormat) }.Select(x => @"C:\rel\Demo\2.3.4.5\" + x));
        }

        [Fact]
        public void PathVariables_MixedCaseNestedAndSystem_AreSubstituted_ProfileWinsUnknownStays()
        {
            var settings = NewSettings();
            // OutDir nests BuildRoot and two fixed tokens; the expected result shows both levels
            // resolved.
            settings.PathVariables = new List<PathVariable>
            {
                new PathVariable { Name = "BuildRoot", Value = @"D:\Builds" },
                new PathVariable { Name = "OutDir", Value = @"$BuildRoot$\$PROJECTNAME$\$VERSION$" },
                new PathVariable { Name = "SHARED", Value = "profile" }
            };
            var system = SettingsHelper.SystemSettings.PathVariables;
            var added = new[]
            {
                new PathVariable { Name = "SHARED", Value = "system" },
                new PathVariable { Name = "SysOnly", Value = "sys" }
            };
            foreach (var variable in added) system.Add(variable);
            try
            {
                var result = "$OutDir$|$SHARED$|$SysOnly$|$Unknown$".ReplaceWildcards(settings);

                // SHARED is defined in both lists and the profile's value wins. $Unknown$ matches
                // nothing and is left as written.
                Assert.Equal(@"D:\Builds\Demo\2.3.4.5|profile|sys|$Unknown$", result);
            }
            finally
            {
                foreach (var variable in added) system.Remove(variable);
            }
        }
    }
}
