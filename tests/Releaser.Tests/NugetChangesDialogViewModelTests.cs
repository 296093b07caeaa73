/*
 * Running the dialog's ignore and fix commands with no change selected must leave all three NuGet
 * compare lists of fresh Settings empty.
 */
using Releaser.Model.Settings;
using Releaser.ViewModel.Dialogs;
using Xunit;

namespace Releaser.Tests
{
    public class NugetChangesDialogViewModelTests
    {
        [Fact]
        public void IgnoreAndFixCommands_WithoutASelectedChange_ChangeNothing()
        {
            var viewModel = new NugetChangesDialogViewModel { Settings = new Settings() };

            // A null parameter with nothing selected must do nothing and raise no exception.
            viewModel.IgnoreNuget.Execute(null);
            viewModel.AddIgnoreProject.Execute(null);
            viewModel.AddFixedProject.Execute(null);

            var compare = viewModel.Settings.VersionCompareSettings;
            Assert.Empty(compare.NugetsToIgnoreList);
            Assert.Empty(compare.ProjectFilesToIgnoreForNugetSetterList);
            Assert.Empty(compare.FixedProjectFileNamesForNugetSetterList);
        }
    }
}
