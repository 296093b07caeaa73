/*
 * Checks two model behaviours that need no settings store. A Solution built from a folder path
 * takes the folder's name and finds the .sln inside it. VersionCompareSettings raises
 * PropertyChanged for a CSV property and then for the list derived from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Releaser.Model;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    public class SettingsModelTests
    {
        [Fact]
        public void Solution_FromFolder_IsNamedAfterTheFolderAndFindsItsSln()
        {
            // The solution folder sits under a unique root, so deleting the root in finally
            // removes the folder and its empty MyApp.sln together.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var folder = Directory.CreateDirectory(Path.Combine(root, "MyApp")).FullName;
            File.WriteAllText(Path.Combine(folder, "MyApp.sln"), "");
            try
            {
                var solution = new Solution(folder);

                Assert.Equal("MyApp", solution.Name);
                Assert.Equal(Path.Combine(folder, "MyApp.sln"), solution.SlnCompletePath);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void VersionCompareSettings_EachCsvNotifiesItsOwnList()
        {
            var settings = new VersionCompareSettings();
            var changed = new List<string>();
            // Notifications are recorded in the order they fire, so the assertions check both
            // which names are raised and their sequence.
            settings.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            settings.NugetsToIgnoreCsv = "A,B";
            Assert.Equal(new[] { nameof(settings.NugetsToIgnoreCsv), nameof(settings.NugetsToIgnoreList) }, changed);

            // Cleared so the second CSV's notifications are checked on their own, showing that
            // neither CSV raises the other's list.
            changed.Clear();
            settings.FixedProjectFileNamesForNugetSetterCsv = "a.csproj";
            Assert.Equal(new[] { nameof(settings.FixedProjectFileNamesForNugetSetterCsv), nameof(settings.FixedProjectFileNamesForNugetSetterList) }, changed);
        }
    }
}
