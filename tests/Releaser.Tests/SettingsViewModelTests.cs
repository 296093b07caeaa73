/*
 * Checks that moving the selected pre-build copy operation to post-build works on a Settings that
 * has no post-build list yet, which the command must create.
 */
using System.Collections.Generic;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.ViewModel;
using Xunit;

namespace Releaser.Tests
{
    public class SettingsViewModelTests
    {
        [Fact]
        public void MoveCopyOperationToPost_OnAProfileWithoutPostBuildCopies_CreatesTheList()
        {
            var operation = new CopyOperation { Name = "Copy" };
            var viewModel = new SettingsViewModel { Settings = new Settings() };
            viewModel.Settings.CopyAndZipSettings.PreBuildCopyOperations = new List<CopyOperation> { operation };
            viewModel.SelectedPreBuildCopyOperation = operation;

            viewModel.MoveCopyOperationToPost.Execute(null);

            Assert.Empty(viewModel.Settings.CopyAndZipSettings.PreBuildCopyOperations);
            // Matched by Id, the single post-build entry must be the moved operation, and the
            // pre-build list must be left empty.
            Assert.Equal(operation.Id, Assert.Single(viewModel.Settings.CopyAndZipSettings.PostBuildCopyOperations).Id);
        }
    }
}
