/*
 * Backs the settings editor in an MVVM Light view model. It holds one Settings object, and for
 * each editable list it keeps a selected item and a set of RelayCommands. The lists are solutions,
 * path variables, source-code zip excludes, and the pre-build and post-build copy, zip and shell
 * steps. Each command reads the matching Selected… property and changes the list inside Settings,
 * often only after a DevExpress dialog, FormDialog or a helper (CopyZipOperationHelper,
 * ShellExecutionHelper) reports OK. It then calls the Settings.Update… method paired with that
 * list. This class raises CanExecuteChanged only from the Selected… setters, so a command's
 * enabled state is re-evaluated whenever its selection is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Dialogs;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using FileManagementHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.View;
using Settings = Releaser.Model.Settings.Settings;
using CharacterCasing = System.Windows.Controls.CharacterCasing;
using MessageBox = DevExpress.Xpf.Core.DXMessageBox;


namespace Releaser.ViewModel
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Backing field for Settings. ShowPathVariablesWindow_Execute reads this field directly;
        /// every other handler goes through the property, which returns the same object.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// Assigned only through the SelectedSolution setter, so each change also refreshes the
        /// enabled state of the solution commands.
        /// </summary>
        private Solution _selectedSolution;
        /// <summary>
        /// This and every other RelayCommand field stays null until its property is first read. The
        /// property then builds the command once with ??= and returns that same instance
        /// afterwards, so RaiseCanExecuteChanged reaches the command the view is bound to.
        /// </summary>
        private RelayCommand _addSolution;
        private RelayCommand _duplicateSolutions;
        private RelayCommand _deleteSolution;
        private RelayCommand _moveSolutionUp;
        private RelayCommand _moveSolutionDown;
        private PathVariable _selectedPathVariable;
        private RelayCommand _addPathVariable;
        private RelayCommand _modifyPathVariable;
        private RelayCommand _deletePathVariable;
        private RelayCommand _showPathVariablesWindow;
        /// <summary>
        /// Holds the text of an entry, not an item object, so the modify and delete commands find
        /// their list entry by string equality.
        /// </summary>
        private string _selectedZipSourceCodeExcludeString;
        private RelayCommand _addExcludeZipSourceCodeString;
        private RelayCommand _modifyExcludeZipSourceCodeString;
        private RelayCommand _deleteExcludeZipSourceCodeString;
        private RelayCommand _addDefaultExcludes;
        private RelayCommand _modifySolution;
        /// <summary>
        /// From here down, each Selected… field tracks one of six step lists: pre-build and
        /// post-build copy, zip and shell steps. Every one of them has seven commands: Add, Modify,
        /// Duplicate, Delete, Move Up, Move Down and a move to the other build phase.
        /// </summary>
        private CopyOperation _selectedPreBuildCopyOperation;
        private RelayCommand _addPreBuildCopyOperation;
        private RelayCommand _modifyPreBuildCopyOperations;
        private RelayCommand _duplicatePreBuildCopyOperation;
        private RelayCommand _deletePreBuildCopyOperation;
        private RelayCommand _movePreBuildCopyOperationUp;
        private RelayCommand _movePreBuildCopyOperationDown;
        private RelayCommand _moveCopyOperationToPost;
        private ZipOperation _selectedPreBuildZipOperation;
        private RelayCommand _addPreBuildZipOperation;
        private RelayCommand _modifyPreBuildZipOperations;
        private RelayCommand _duplicatePreBuildZipOperation;
        private RelayCommand _deletePreBuildZipOperation;
        private RelayCommand _movePreBuildZipOperationUp;
        private RelayCommand _movePreBuildZipOperationDown;
        private RelayCommand _moveZipOperationToPost;
        private CopyOperation _selectedPostBuildCopyOperation;
        private RelayCommand _addPostBuildCopyOperation;
        private RelayCommand _modifyPostBuildCopyOperations;
        private RelayCommand _duplicatePostBuildCopyOperation;
        private RelayCommand _deletePostBuildCopyOperation;
        private RelayCommand _movePostBuildCopyOperationUp;
        private RelayCommand _movePostBuildCopyOperationDown;
        private RelayCommand _moveCopyOperationToPre;
        private ZipOperation _selectedPostBuildZipOperation;
        private RelayCommand _addPostBuildZipOperation;
        private RelayCommand _modifyPostBuildZipOperations;
        private RelayCommand _duplicatePostBuildZipOperation;
        private RelayCommand _deletePostBuildZipOperation;
        private RelayCommand _movePostBuildZipOperationUp;
        private RelayCommand _movePostBuildZipOperationDown;
        private RelayCommand _moveZipOperationToPre;
        private ShellExecution _selectedPreBuildShellExecution;
        private RelayCommand _addPreBuildShellExecution;
        private RelayCommand _modifyPreBuildShellExecutions;
        private RelayCommand _duplicatePreBuildShellExecution;
        private RelayCommand _deletePreBuildShellExecution;
        private RelayCommand _movePreBuildShellExecutionUp;
        private RelayCommand _movePreBuildShellExecutionDown;
        private RelayCommand _moveShellExecutionToPost;
        private ShellExecution _selectedPostBuildShellExecution;
        private RelayCommand _addPostBuildShellExecution;
        private RelayCommand _modifyPostBuildShellExecutions;
        private RelayCommand _duplicatePostBuildShellExecution;
        private RelayCommand _deletePostBuildShellExecution;
        private RelayCommand _movePostBuildShellExecutionUp;
        private RelayCommand _movePostBuildShellExecutionDown;
        private RelayCommand _moveShellExecutionToPre;

        public Settings Settings
        {
            get => _settings;
            set
            {
                // Replacing the whole Settings object raises PropertyChanged so that bindings to
                // its lists re-read from the new instance.
                _settings = value;
                RaisePropertyChanged(() => Settings);
            }
        }

        public Solution SelectedSolution
        {
            get => _selectedSolution;
            set
            {
                // The five selection-dependent commands are re-queried on every assignment. This
                // includes the reassignment made by the move commands, so Up and Down stay enabled
                // or disabled to match the item's new position.
                _selectedSolution = value;
                ModifySolution.RaiseCanExecuteChanged();
                DeleteSolution.RaiseCanExecuteChanged();
                DuplicateSolutions.RaiseCanExecuteChanged();
                MoveSolutionDown.RaiseCanExecuteChanged();
                MoveSolutionUp.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => SelectedSolution);
            }
        }

        /// <summary>
        /// Always enabled. Passing null to ManageSolution sends it down its create path, which
        /// starts from a new Solution.
        /// </summary>
        public RelayCommand AddSolution =>
            _addSolution ??= new RelayCommand(AddSolution_Execute, () => true);

        private void AddSolution_Execute()
        {
            ManageSolution(null);
        }

        public RelayCommand DuplicateSolutions =>
            _duplicateSolutions ??= new RelayCommand(DuplicateSolutions_Execute, () => SelectedSolution != null);

        private void DuplicateSolutions_Execute()
        {
            // DeepClone gives an independent copy, so later edits to the duplicate leave the
            // original untouched.
            var solution = SelectedSolution.DeepClone();
            // The suffix tells the two apart in the list, e.g. "Main" becomes "Main (Copy)". A new
            // Guid is assigned next so the copy does not share the original's Id.
            solution.Name += " (Copy)";
            solution.Id = Guid.NewGuid();
            // The copy is appended at the end of the list rather than next to the original, and
            // the selection stays on the original.
            this.Settings.Solutions.Add(solution);
            this.Settings.UpdateSolutions();
        }

        public RelayCommand DeleteSolution =>
            _deleteSolution ??= new RelayCommand(DeleteSolution_Execute, () => SelectedSolution != null);

        private void DeleteSolution_Execute()
        {
            // The name is shown in the confirmation text. Any answer other than Yes leaves the
            // list unchanged.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedSolution.Name + "?", "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                // Remove drops the selected instance itself. The selection field is not reassigned
                // here.
                this.Settings.Solutions.Remove(SelectedSolution);
                this.Settings.UpdateSolutions();
            }
        }

        public RelayCommand MoveSolutionUp =>
            _moveSolutionUp ??= new RelayCommand(MoveSolutionUp_Execute, MoveSolutionUp_CanExecute);

        /// <summary>
        /// Disabled with no selection, or when the selection is already first in the list (index
        /// 0).
        /// </summary>
        private bool MoveSolutionUp_CanExecute()
        {
            if (SelectedSolution == null)
                return false;
            if (Settings.Solutions.IndexOf(SelectedSolution) == 0)
                return false;
            return true;
        }

        private void MoveSolutionUp_Execute()
        {
            // Worked example: for [A, B, C] with C selected, index is 2. C is removed, giving [A,
            // B], and the clone C' is inserted at 1, giving [A, C', B].
            var index = Settings.Solutions.IndexOf(SelectedSolution);
            // The list receives a deep clone, so the object now at the new position is no longer
            // the instance SelectedSolution held.
            var item = SelectedSolution.DeepClone();
            Settings.Solutions.RemoveAt(index);
            Settings.Solutions.Insert(index - 1, item);
            Settings.UpdateSolutions();
            // Re-pointing the selection at the clone keeps it on the moved item. Through the
            // setter, it also re-evaluates Up and Down for the new index, which disables Up once
            // the item reaches index 0.
            SelectedSolution = Settings.Solutions.ElementAt(index - 1);
        }


        public RelayCommand MoveSolutionDown =>
            _moveSolutionDown ??= new RelayCommand(MoveSolutionDown_Execute, MoveSolutionDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is last. With Count 3 and the selection
        /// at index 2, 2 + 1 &gt;= 3 is true, so the command is off.
        /// </summary>
        private bool MoveSolutionDown_CanExecute()
        {
            if (SelectedSolution == null)
                return false;
            if (Settings.Solutions.IndexOf(SelectedSolution) + 1 >= Settings.Solutions.Count)
                return false;
            return true;
        }

        private void MoveSolutionDown_Execute()
        {
            // Mirrors MoveSolutionUp_Execute. For [A, B, C] with A selected, index 0 leaves [B,
            // C], then the clone A' is inserted at 1, giving [B, A, C].
            var index = Settings.Solutions.IndexOf(SelectedSolution);
            var item = SelectedSolution.DeepClone();
            Settings.Solutions.RemoveAt(index);
            Settings.Solutions.Insert(index + 1, item);
            Settings.UpdateSolutions();
            // Selection moves to the inserted clone at index + 1, which re-runs the CanExecute
            // checks through the setter.
            SelectedSolution = Settings.Solutions.ElementAt(index + 1);
        }

        public PathVariable SelectedPathVariable
        {
            get => _selectedPathVariable;
            set
            {
                // Modify and Delete depend only on whether something is selected, so they are
                // re-queried on each assignment.
                _selectedPathVariable = value;
                RaisePropertyChanged(() => SelectedPathVariable);
                ModifyPathVariable.RaiseCanExecuteChanged();
                DeletePathVariable.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPathVariable =>
            _addPathVariable ??= new RelayCommand(AddPathVariable_Execute, () => true);

        private void AddPathVariable_Execute()
        {
            // A null argument makes ManagePathVariable build a new PathVariable and append it
            // instead of editing one.
            ManagePathVariable(null);
        }

        public RelayCommand ModifyPathVariable =>
            _modifyPathVariable ??= new RelayCommand(ModifyPathVariable_Execute, () => SelectedPathVariable != null);

        private void ModifyPathVariable_Execute()
        {
            // Passes the selected instance itself, so ManagePathVariable edits that object in
            // place.
            ManagePathVariable(SelectedPathVariable);
        }

        public RelayCommand DeletePathVariable =>
            _deletePathVariable ??= new RelayCommand(DeletePathVariable_Execute, () => SelectedPathVariable != null);

        private void DeletePathVariable_Execute()
        {
            // Only a Yes answer removes the variable and then calls UpdatePathVariables.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPathVariable.Name + "?", "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.PathVariables.Remove(SelectedPathVariable);
                this.Settings.UpdatePathVariables();
            }
        }

        public RelayCommand ShowPathVariablesWindow =>
            _showPathVariablesWindow ??=
                new RelayCommand(ShowPathVariablesWindow_Execute, () => true);

        private void ShowPathVariablesWindow_Execute()
        {
            // Opens a non-modal window with Show rather than ShowDialog, so this handler returns
            // at once. The list passed in is built by ReplacementHelper.GetAllPathVariables from
            // the current settings at the moment the window opens.
            new PathVariablesWindow(ReplacementHelper.GetAllPathVariables(_settings, true)).Show();
        }

        public string SelectedZipSourceCodeExcludeString
        {
            get => _selectedZipSourceCodeExcludeString;
            set
            {
                // Modify and Delete are re-queried here so they enable once a string is selected
                // and disable when the selection is cleared to null.
                _selectedZipSourceCodeExcludeString = value;
                ModifyExcludeZipSourceCodeString.RaiseCanExecuteChanged();
                DeleteExcludeZipSourceCodeString.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => SelectedZipSourceCodeExcludeString);
            }
        }

        public RelayCommand AddExcludeZipSourceCodeString =>
            _addExcludeZipSourceCodeString ??= new RelayCommand(AddExcludeZipSourceCodeString_Execute, () => true);

        private void AddExcludeZipSourceCodeString_Execute()
        {
            // The dialog has a single text box. The null third argument passes no further option
            // to FormDialog.
            var dlg = new FormDialog("Add Exclude String",
                "Here you can ad exluded filenames, foldernames or complete filetypes(e.g. *.pdb)", null);

            var textformelement = dlg.AddTextbox("String");


            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The entered text is appended without any check here, so an empty or repeated
                // entry is stored as typed.
                this.Settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.Add(textformelement.Text);
                this.Settings.UpdateZipSourceCodeExcludes();
            }
        }


        public RelayCommand ModifyExcludeZipSourceCodeString =>
            _modifyExcludeZipSourceCodeString ??=
                new RelayCommand(ModifyExcludeZipSourceCodeString_Execute, () => SelectedZipSourceCodeExcludeString != null);

        private void ModifyExcludeZipSourceCodeString_Execute()
        {
            var dlg = new FormDialog("Add Exclude String",
                "Here you can add exluded filenames, foldernames or complete filetypes(e.g. *.pdb)", null);

            // The text box starts with the selected string so the user edits the existing value
            // instead of retyping it.
            var textformelement = dlg.AddTextbox("String", SelectedZipSourceCodeExcludeString);


            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // IndexOf matches by string value, so if the same text appears twice, the first
                // occurrence is the one replaced, even if the selection came from the second.
                var index = Settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.IndexOf(SelectedZipSourceCodeExcludeString);
                this.Settings.SourceCodeBackupSettings.ZipSourceCodeExcludes[index] = textformelement.Text;
                this.Settings.UpdateZipSourceCodeExcludes();
            }
        }

        public RelayCommand DeleteExcludeZipSourceCodeString =>
            _deleteExcludeZipSourceCodeString ??=
                new RelayCommand(DeleteExcludeZipSourceCodeString_Execute, () => SelectedZipSourceCodeExcludeString != null);

        private void DeleteExcludeZipSourceCodeString_Execute()
        {
            var res = MessageBox.Show("Do you realy want to delete " + SelectedZipSourceCodeExcludeString + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                // Remove also matches by value and drops only the first equal entry.
                this.Settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.Remove(SelectedZipSourceCodeExcludeString);
                this.Settings.UpdateZipSourceCodeExcludes();
            }
        }

        public RelayCommand AddDefaultExcludes =>
            _addDefaultExcludes ??=
                new RelayCommand(AddDefaultExcludes_Execute, () => true);

        private void AddDefaultExcludes_Execute()
        {
            // The Yes button is the default here, so pressing Enter confirms the additions.
            var res = MessageBox.Show("Do you want wo add the default excludes?",
                "Add Default",
                MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.Yes);
            if (res == MessageBoxResult.Yes)
            {
                // These eight patterns are appended after whatever the list already holds, in this
                // order. Nothing checks for existing entries, so running the command twice stores
                // each pattern twice.
                this.Settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.AddRange(new string[]
                {
                    @"bin/",
                    "Binaries/",
                    "Binaries(x64)/",
                    "Binaries_Release(x64)/",
                    "Binaries_Release/",
                    "obj/",
                    "packages/",
                    ".vs/",
                });
                // Called only when Yes was chosen, after all eight entries are in the list.
                this.Settings.UpdateZipSourceCodeExcludes();
            }
        }


        #endregion

        #region PathVariables

        /// <summary>
        /// Shared by the add command (null) and the modify command (the selected variable). The
        /// same dialog serves both, and the argument decides whether a new object is created and
        /// appended or the given one is edited in place.
        /// </summary>
        private void ManagePathVariable(PathVariable pathVariable)
        {
            // Only changes one word in the hint text. The dialog title stays the same in both
            // modes.
            var modifyCreateInfo = pathVariable != null ? "modify" : "create";
            var dlg = new FormDialog("Add Path Variable",
                $"Here you can {modifyCreateInfo} a path variable. These Variables can be used to generalize paths like(C:\\Quelltext). All variables are used like this : $QUELLTEXTE$",
                null);

            // Description is shown in a 200-wide field. The two null arguments pass no hint or
            // other option for it.
            var textdescriptionformelement = dlg.AddTextbox("Description", pathVariable?.Description, null, null, 200);
            var textnameformelement = dlg.AddTextbox("Name", pathVariable?.Name, "The Name to be used to replace");
            // Typed characters are converted to upper case, so names entered through this dialog
            // are stored in capitals.
            textnameformelement.TextEdit.CharacterCasing = CharacterCasing.Upper;
            var pathformelement = dlg.AddPathSelector("Value", PathSelectorType.Folder, pathVariable?.Value,
                "The value to be inserted", isReplaceable: true);


            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // When editing, path and pathVariable are the same instance, so the three
                // assignments below already change the object held in the list.
                var path = pathVariable ?? new PathVariable();
                path.Description = textdescriptionformelement.Text;
                path.Name = textnameformelement.Text;
                // The folder chosen in the selector is passed through
                // ReplacementHelper.ReplaceVariables, and that result becomes the stored Value.
                path.Value = ReplacementHelper.ReplaceVariables(pathformelement.Path);
                if (pathVariable != null)
                {
                    // In the edit branch the index is looked up with the edited instance, and that
                    // same instance is written back into its slot.
                    var index = Settings.PathVariables.IndexOf(path);
                    Settings.PathVariables[index] = pathVariable;
                    Settings.UpdatePathVariables();
                }
                else
                {
                    // A newly created variable is appended at the end of the list.
                    Settings.PathVariables.Add(path);
                }

                // Runs for both create and edit, so every accepted dialog ends with
                // UpdatePathVariables.
                this.Settings.UpdatePathVariables();
            }
        }

        #endregion

        #region Solutions

        public RelayCommand ModifySolution =>
            _modifySolution ??= new RelayCommand(ModifySolution_Execute, () => SelectedSolution != null);

        private void ModifySolution_Execute()
        {
            // Passes the selected solution itself, so ManageSolution edits that instance rather
            // than a copy.
            ManageSolution(SelectedSolution);
        }

        /// <summary>
        /// Shared by AddSolution (null) and ModifySolution (the selection). It builds a FormDialog
        /// from the current values, attaches a validation check to its Closing event, and copies
        /// the fields back only when the dialog returns OK. It then either replaces the list slot
        /// or appends.
        /// </summary>
        private void ManageSolution(Solution solution)
        {
            // For an edit this is the listed instance, so on OK its fields are overwritten
            // directly. For an add it is a new Solution(true) that is appended only on OK, so a
            // cancelled add leaves no trace.
            Solution solutionToWork = solution ?? new Solution(true);

            #region InitializeWindow

            #region Settings

            // Width passed to the text and path fields that take one. The checkboxes and the
            // retries box use their default size.
            const int fieldwidth = 400;
            var dlg = new FormDialog("Modify a Solution");
            var activeFormElement = dlg.AddCheckbox("Active:", solutionToWork.Active);
            var solutionNameFormElement = dlg.AddTextbox("Solution name:", solutionToWork.Name, null, null, fieldwidth);
            var solutionPathFormElement =
                dlg.AddPathSelector("Select solution path:", PathSelectorType.Folder, solutionToWork.SolutionPath, null, true,
                    fieldwidth);
            var slnFileFormElement = dlg.AddPathSelector("Project (.sln/.csproj):", PathSelectorType.File,
                solutionToWork.SlnCompletePath, null, true, fieldwidth);
            var buildConfigurationFormElement =
                dlg.AddTextbox("Build parameters:", solutionToWork.BuildConfiguration, null, null, fieldwidth);
            var tfParametersFormElement = dlg.AddTextbox("TF parameters:", solutionToWork.TfExcecuteParemeters,
                "Overwrites system settings for TFS restore", null, fieldwidth);
            var nugetCliParameterFormElement = dlg.AddTextbox("Nuget parameters:", solutionToWork.NugetCliArguments,
                "Overwrites system settings for Nuget restore", null, fieldwidth);
            // The box stays empty when CompileRetries has no value; otherwise it shows the stored
            // number as text.
            var compileRetriesFormElement = dlg.AddTextbox("Build retries (1-10):",
                solutionToWork.CompileRetries.HasValue ? solutionToWork.CompileRetries.ToString() : null);
            // Numeric masking limits input to numbers, but the text is still parsed with
            // int.TryParse when saving.
            compileRetriesFormElement.TextEdit.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric;
            var isMainSolutionFormElement = dlg.AddCheckbox("TFS Solution Path:", solutionToWork.IsMainSolution);
            var sourceCodeFormElement = dlg.AddCheckbox("Get source code:", solutionToWork.GetSourcecode);
            var cleanBeforeDownloadFormElement = dlg.AddCheckbox("Clear before download:", solutionToWork.CleanRestore);
            var downloadPackagesFormElement = dlg.AddCheckbox("Load nuget packages:", solutionToWork.LoadNugetPackages);
            var downloadBackupSourceCodeFormElement =
                dlg.AddCheckbox("Backup sourcecode:", solutionToWork.BackupSourcecode);
            var cleanupPatternFormElement = dlg.AddTextbox("Cleanup pattern (CSV):", solutionToWork.CleanupPattern,
                "All directories in the solution containing this pattern will be deleted by the cleanup",null,fieldwidth);

            #endregion

            #region Validation

            // The check runs in the dialog's Closing handler. Setting args.Cancel keeps the dialog
            // open so the user can fix the build parameters.
            dlg.Closing += (sender, args) =>
            {
                var validationResult = false;
                var validationMessage = "Validation warnings where found, please check:\n\n";
                // Captures the value after /p:Configuration= either as a quoted string or lazily
                // up to the next whitespace or end of text. The unquoted form keeps the
                // terminating whitespace character inside group 1.
                var regex =
                    new System.Text.RegularExpressions.Regex(
                        @"/p:Configuration=((?:\"".*?\"")|(?:.*?(?:\s|$)))");
                // Example: "/p:Configuration=Release-Dev /m" makes group 1 "Release-Dev " with its
                // trailing space. "/p:Configuration=\"Release x64\" /m" makes it "\"Release x64\""
                // with the quotes.
                var match = regex.Match(buildConfigurationFormElement.Text);
                var config =
                    match?.Groups[1].Value?.TrimStart('"').TrimEnd('"');

                if (config != null)
                {
                    // Whitespace, letters and digits pass. Anything else raises a warning:
                    // "Release-Dev " is flagged for the hyphen, while "Release x64" passes because
                    // the space counts as whitespace.
                    if (config.Any(x => Char.IsWhiteSpace(x) == false && Char.IsLetterOrDigit(x) == false))
                    {
                        validationMessage +=
                            $"BuildConfiguration: Secial characters where found in [ {config} ] release configuration. This could cause build errors. \n\n";
                        validationResult = true;
                    }
                }

                if (validationResult)
                {
                    // The dialog closes only if the user answers Yes to continuing. With no
                    // warning, validationResult stays false and the close is never cancelled.
                    args.Cancel = !(MessageBox.Show($"{validationMessage}\nDo you want to continue anyway?",
                                        "Validation Warnings", MessageBoxButton.YesNo, MessageBoxImage.Warning,
                                        MessageBoxResult.Yes) ==
                                    MessageBoxResult.Yes);
                }
            };

            #endregion



            #endregion

            // Nothing is written to solutionToWork unless the dialog returns OK, so a cancelled
            // edit leaves the listed solution unchanged.
            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Checked is compared with true so that a null checkbox state is stored as false.
                solutionToWork.Active = activeFormElement.Checked == true;
                solutionToWork.Name = solutionNameFormElement.Text;
                // Both paths are passed through ReplacementHelper.ReplaceVariables before being
                // stored, the same as a path variable's value in ManagePathVariable.
                solutionToWork.SolutionPath =
                    Helper.ReplacementHelper.ReplaceVariables(solutionPathFormElement.Path);
                solutionToWork.SlnCompletePath =
                    Helper.ReplacementHelper.ReplaceVariables(slnFileFormElement.Path);
                solutionToWork.BuildConfiguration = buildConfigurationFormElement.Text;
                solutionToWork.TfExcecuteParemeters = tfParametersFormElement.Text;
                solutionToWork.NugetCliArguments = nugetCliParameterFormElement.Text;
                solutionToWork.CompileRetries =
                    int.TryParse(compileRetriesFormElement.Text, out int value) ? value : 1;
                solutionToWork.IsMainSolution = isMainSolutionFormElement.Checked == true;
                solutionToWork.GetSourcecode = sourceCodeFormElement.Checked == true;
                solutionToWork.CleanRestore = cleanBeforeDownloadFormElement.Checked == true;
                solutionToWork.LoadNugetPackages = downloadPackagesFormElement.Checked == true;
                solutionToWork.BackupSourcecode = downloadBackupSourceCodeFormElement.Checked == true;
                solutionToWork.CleanupPattern = cleanupPatternFormElement.Text;

                // solution is non-null only when called from ModifySolution, so this branch is the
                // edit path.
                if (solution != null)
                
                {
                    // The slot is found through SelectedSolution, the same instance passed in as
                    // solution by ModifySolution, and is reassigned with solutionToWork, which is
                    // that instance too.
                    var index = Settings.Solutions.IndexOf(SelectedSolution);
                    Settings.Solutions[index] = solutionToWork;
                    
                    
                }
                else
                {
                    // A new solution goes to the end of the list.
                    this.Settings.Solutions.Add(solutionToWork);
                }

                // Runs for both add and edit, once the list holds the final state.
                this.Settings.UpdateSolutions();
            }
        }

        #endregion

        #region AdditionalActions

        #region PreBuild

        public CopyOperation SelectedPreBuildCopyOperation
        {
            get => _selectedPreBuildCopyOperation;
            set
            {
                // All six commands for this list are re-queried, so Up and Down reflect the new
                // selection's position and the rest its presence.
                _selectedPreBuildCopyOperation = value;
                RaisePropertyChanged(() => SelectedPreBuildCopyOperation);
                ModifyPreBuildCopyOperations.RaiseCanExecuteChanged();
                DeletePreBuildCopyOperation.RaiseCanExecuteChanged();
                MovePreBuildCopyOperationUp.RaiseCanExecuteChanged();
                MovePreBuildCopyOperationDown.RaiseCanExecuteChanged();
                MoveCopyOperationToPost.RaiseCanExecuteChanged();
                DuplicatePreBuildCopyOperation.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Always enabled. The helper dialog decides whether anything is added.
        /// </summary>
        public RelayCommand AddPreBuildCopyOperation =>
            _addPreBuildCopyOperation ??= new RelayCommand(AddPreBuildCopyOperation_Execute, () => true);

        private void AddPreBuildCopyOperation_Execute()
        {
            // ManageCopyOperation returns true only when the user confirmed, and it hands the new
            // step back through its out parameter.
            if (CopyZipOperationHelper.ManageCopyOperation(out CopyOperation copyOperation))
            {
                // The list may be null in loaded settings, so it is created on first use before
                // appending.
                if (this.Settings.CopyAndZipSettings.PreBuildCopyOperations == null)
                    this.Settings.CopyAndZipSettings.PreBuildCopyOperations = new List<CopyOperation>();
                this.Settings.CopyAndZipSettings.PreBuildCopyOperations.Add(copyOperation);
                this.Settings.UpdatePreBuildCopyOperations();
            }
        }

        public RelayCommand ModifyPreBuildCopyOperations =>
            _modifyPreBuildCopyOperations ??=
                new RelayCommand(ModifyPreBuildCopyOperations_Execute, () => SelectedPreBuildCopyOperation != null);

        private void ModifyPreBuildCopyOperations_Execute()
        {
            // The helper receives the selected step to edit and returns its result through the out
            // parameter. Nothing changes unless it returns true.
            if (CopyZipOperationHelper.ManageCopyOperation(out CopyOperation copyOperation,
                SelectedPreBuildCopyOperation))
            {
                if (this.Settings.CopyAndZipSettings.PreBuildCopyOperations == null)
                    this.Settings.CopyAndZipSettings.PreBuildCopyOperations = new List<CopyOperation>();
                // The slot holding the current selection is overwritten with whatever the helper
                // returned.
                var index =
                    this.Settings.CopyAndZipSettings.PreBuildCopyOperations.IndexOf(SelectedPreBuildCopyOperation);
                this.Settings.CopyAndZipSettings.PreBuildCopyOperations[index] = copyOperation;
                this.Settings.UpdatePreBuildCopyOperations();
            }
        }

        public RelayCommand DuplicatePreBuildCopyOperation =>
            _duplicatePreBuildCopyOperation ??=
                new RelayCommand(DuplicatePreBuildCopyOperation_Execute,
                    () => SelectedPreBuildCopyOperation != null);

        private void DuplicatePreBuildCopyOperation_Execute()
        {
            // The deep clone gets a new Guid and a " Copy" suffix, e.g. "Deploy" becomes "Deploy
            // Copy". It is appended at the end of the pre-build list.
            var operation = SelectedPreBuildCopyOperation.DeepClone();
            operation.Id = Guid.NewGuid();
            operation.Name += " Copy";
            Settings.CopyAndZipSettings.PreBuildCopyOperations.Add(operation);
            Settings.UpdatePreBuildCopyOperations();
        }

        public RelayCommand DeletePreBuildCopyOperation =>
            _deletePreBuildCopyOperation ??=
                new RelayCommand(DeletePreBuildCopyOperation_Execute,
                    () => SelectedPreBuildCopyOperation != null);

        private void DeletePreBuildCopyOperation_Execute()
        {
            // Only a Yes answer removes the selected step and then calls
            // UpdatePreBuildCopyOperations.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPreBuildCopyOperation.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.CopyAndZipSettings.PreBuildCopyOperations.Remove(SelectedPreBuildCopyOperation);
                this.Settings.UpdatePreBuildCopyOperations();
            }
        }

        public RelayCommand MovePreBuildCopyOperationUp =>
            _movePreBuildCopyOperationUp ??=
                new RelayCommand(MovePreBuildCopyOperationUp_Execute, MovePreBuildCopyOperationUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is at index 0.
        /// </summary>
        private bool MovePreBuildCopyOperationUp_CanExecute()
        {
            if (SelectedPreBuildCopyOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PreBuildCopyOperations.IndexOf(SelectedPreBuildCopyOperation) == 0)
                return false;
            return true;
        }

        private void MovePreBuildCopyOperationUp_Execute()
        {
            // Same clone, remove and insert pattern as the solution move. For [X, Y] with Y
            // selected, Y is removed and its clone is inserted at 0, giving [Y', X].
            var index = Settings.CopyAndZipSettings.PreBuildCopyOperations.IndexOf(SelectedPreBuildCopyOperation);
            var item = SelectedPreBuildCopyOperation.DeepClone();
            Settings.CopyAndZipSettings.PreBuildCopyOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PreBuildCopyOperations.Insert(index - 1, item);
            Settings.UpdatePreBuildCopyOperations();
            // The selection follows the inserted clone, which re-runs every CanExecute check for
            // this list through the setter.
            SelectedPreBuildCopyOperation = Settings.CopyAndZipSettings.PreBuildCopyOperations.ElementAt(index - 1);
        }


        public RelayCommand MovePreBuildCopyOperationDown =>
            _movePreBuildCopyOperationDown ??=
                new RelayCommand(MovePreBuildCopyOperationDown_Execute, MovePreBuildCopyOperationDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection's index + 1 reaches Count, i.e. it is
        /// already last.
        /// </summary>
        private bool MovePreBuildCopyOperationDown_CanExecute()
        {
            if (SelectedPreBuildCopyOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PreBuildCopyOperations.IndexOf(SelectedPreBuildCopyOperation) + 1 >=
                Settings.CopyAndZipSettings.PreBuildCopyOperations.Count)
                return false;
            return true;
        }

        private void MovePreBuildCopyOperationDown_Execute()
        {
            // For [X, Y] with X selected, index 0 removes X, leaving [Y], and its clone is
            // inserted at 1, giving [Y, X'].
            var index = Settings.CopyAndZipSettings.PreBuildCopyOperations.IndexOf(SelectedPreBuildCopyOperation);
            var item = SelectedPreBuildCopyOperation.DeepClone();
            Settings.CopyAndZipSettings.PreBuildCopyOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PreBuildCopyOperations.Insert(index + 1, item);
            Settings.UpdatePreBuildCopyOperations();
            // The selection moves to the clone at its new index so the next click keeps moving the
            // same step.
            SelectedPreBuildCopyOperation = Settings.CopyAndZipSettings.PreBuildCopyOperations.ElementAt(index + 1);
        }

        public RelayCommand MoveCopyOperationToPost =>
            _moveCopyOperationToPost ??=
                new RelayCommand(MoveCopyOperationToPost_Execute,
                    () => SelectedPreBuildCopyOperation != null);

        private void MoveCopyOperationToPost_Execute()
        {
            // The clone keeps the original Id, because no new Guid is assigned here, unlike the
            // duplicate command. It is appended at the end of the post-build list.
            var operation = SelectedPreBuildCopyOperation.DeepClone();
            // The original instance is removed from the pre-build list. The pre-build selection is
            // not reassigned by this method.
            Settings.CopyAndZipSettings.PreBuildCopyOperations.Remove(SelectedPreBuildCopyOperation);
            // The post-build list is created first if it is still null, so the append below never
            // runs against a missing list.
            Settings.CopyAndZipSettings.PostBuildCopyOperations ??= new List<CopyOperation>();
            Settings.CopyAndZipSettings.PostBuildCopyOperations.Add(operation);
            // Both Update calls follow, because this move changed both lists.
            Settings.UpdatePreBuildCopyOperations();
            Settings.UpdatePostBuildCopyOperations();
        }


        #endregion

        #region PreBuildZipOperation

        public ZipOperation SelectedPreBuildZipOperation
        {
            get => _selectedPreBuildZipOperation;
            set
            {
                // Mirrors the pre-build copy selection: six dependent commands are re-queried on
                // each assignment.
                _selectedPreBuildZipOperation = value;
                RaisePropertyChanged(() => SelectedPreBuildZipOperation);
                ModifyPreBuildZipOperations.RaiseCanExecuteChanged();
                DeletePreBuildZipOperation.RaiseCanExecuteChanged();
                MovePreBuildZipOperationDown.RaiseCanExecuteChanged();
                MovePreBuildZipOperationUp.RaiseCanExecuteChanged();
                MoveZipOperationToPost.RaiseCanExecuteChanged();
                DuplicatePreBuildZipOperation.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPreBuildZipOperation =>
            _addPreBuildZipOperation ??= new RelayCommand(AddPreBuildZipOperation_Execute, () => true);

        private void AddPreBuildZipOperation_Execute()
        {
            // ManageZipOperation returns true only when the user confirmed, and it yields the new
            // zip step through its out parameter.
            if (CopyZipOperationHelper.ManageZipOperation(out ZipOperation zipOperation))
            {
                // Created on first use because loaded settings may leave this list null.
                if (this.Settings.CopyAndZipSettings.PreBuildZipOperations == null)
                    this.Settings.CopyAndZipSettings.PreBuildZipOperations = new List<ZipOperation>();
                this.Settings.CopyAndZipSettings.PreBuildZipOperations.Add(zipOperation);
                this.Settings.UpdatePreBuildZipOperations();
            }
        }

        public RelayCommand ModifyPreBuildZipOperations =>
            _modifyPreBuildZipOperations ??=
                new RelayCommand(ModifyPreBuildZipOperations_Execute, () => SelectedPreBuildZipOperation != null);

        private void ModifyPreBuildZipOperations_Execute()
        {
            // The helper edits a copy of the selected zip step or builds a new one, and returns it
            // through the out parameter only when it reports true.
            if (CopyZipOperationHelper.ManageZipOperation(out ZipOperation zipOperation,
                SelectedPreBuildZipOperation))
            {
                if (this.Settings.CopyAndZipSettings.PreBuildZipOperations == null)
                    this.Settings.CopyAndZipSettings.PreBuildZipOperations = new List<ZipOperation>();
                // The selected entry's slot is replaced by the helper's result, found by IndexOf
                // on the current selection.
                var index = this.Settings.CopyAndZipSettings.PreBuildZipOperations.IndexOf(SelectedPreBuildZipOperation);
                this.Settings.CopyAndZipSettings.PreBuildZipOperations[index] = zipOperation;
                this.Settings.UpdatePreBuildZipOperations();
            }
        }

        public RelayCommand DuplicatePreBuildZipOperation =>
            _duplicatePreBuildZipOperation ??=
                new RelayCommand(DuplicatePreBuildZipOperation_Execute,
                    () => SelectedPreBuildZipOperation != null);

        private void DuplicatePreBuildZipOperation_Execute()
        {
            // Zip duplicates get a " Zip" suffix instead of " Copy", e.g. "Sources" becomes
            // "Sources Zip", plus a new Guid. They are appended at the end of the list.
            var operation = SelectedPreBuildZipOperation.DeepClone();
            operation.Id = Guid.NewGuid();
            operation.Name += " Zip";
            Settings.CopyAndZipSettings.PreBuildZipOperations.Add(operation);
            Settings.UpdatePreBuildZipOperations();
        }

        public RelayCommand DeletePreBuildZipOperation =>
            _deletePreBuildZipOperation ??= new RelayCommand(DeletePreBuildZipOperation_Execute,
                () => SelectedPreBuildZipOperation != null);

        private void DeletePreBuildZipOperation_Execute()
        {
            // Only a Yes answer removes the selected zip step.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPreBuildZipOperation.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.CopyAndZipSettings.PreBuildZipOperations.Remove(SelectedPreBuildZipOperation);
                this.Settings.UpdatePreBuildZipOperations();
            }
        }

        public RelayCommand MovePreBuildZipOperationUp =>
            _movePreBuildZipOperationUp ??= new RelayCommand(MovePreBuildZipOperationUp_Execute,
                MovePreBuildZipOperationUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is first.
        /// </summary>
        private bool MovePreBuildZipOperationUp_CanExecute()
        {
            if (SelectedPreBuildZipOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PreBuildZipOperations.IndexOf(SelectedPreBuildZipOperation) == 0)
                return false;
            return true;
        }

        private void MovePreBuildZipOperationUp_Execute()
        {
            // Removes the selected zip step and inserts its deep clone one place higher. With [P,
            // Q, R] and R selected, the result is [P, R', Q].
            var index = Settings.CopyAndZipSettings.PreBuildZipOperations.IndexOf(SelectedPreBuildZipOperation);
            var item = SelectedPreBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PreBuildZipOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PreBuildZipOperations.Insert(index - 1, item);
            Settings.UpdatePreBuildZipOperations();
            // The selection is re-pointed at the clone so Up and Down are re-evaluated for its new
            // index.
            SelectedPreBuildZipOperation = Settings.CopyAndZipSettings.PreBuildZipOperations.ElementAt(index - 1);
        }


        public RelayCommand MovePreBuildZipOperationDown =>
            _movePreBuildZipOperationDown ??= new RelayCommand(MovePreBuildZipOperationDown_Execute,
                MovePreBuildZipOperationDown_CanExecute);

        /// <summary>
        /// With Count 2 and the selection at index 1, 1 + 1 &gt;= 2 holds, so the command is
        /// disabled.
        /// </summary>
        private bool MovePreBuildZipOperationDown_CanExecute()
        {
            if (SelectedPreBuildZipOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PreBuildZipOperations.IndexOf(SelectedPreBuildZipOperation) + 1 >=
                Settings.CopyAndZipSettings.PreBuildZipOperations.Count)
                return false;
            return true;
        }

        private void MovePreBuildZipOperationDown_Execute()
        {
            // Removes the selected zip step and inserts its deep clone one place lower. With [P,
            // Q, R] and P selected, the result is [Q, P', R].
            var index = Settings.CopyAndZipSettings.PreBuildZipOperations.IndexOf(SelectedPreBuildZipOperation);
            var item = SelectedPreBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PreBuildZipOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PreBuildZipOperations.Insert(index + 1, item);
            Settings.UpdatePreBuildZipOperations();
            // The selection follows the clone to index + 1.
            SelectedPreBuildZipOperation = Settings.CopyAndZipSettings.PreBuildZipOperations.ElementAt(index + 1);
        }

        public RelayCommand MoveZipOperationToPost =>
            _moveZipOperationToPost ??=
                new RelayCommand(MoveZipOperationToPost_Execute,
                    () => SelectedPreBuildZipOperation != null);

        private void MoveZipOperationToPost_Execute()
        {
            // The clone keeps its Id and goes to the end of the post-build zip list. The original
            // is removed from the pre-build list.
            var operation = SelectedPreBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PreBuildZipOperations.Remove(SelectedPreBuildZipOperation);
            // The post-build list is created if null before the append.
            Settings.CopyAndZipSettings.PostBuildZipOperations ??= new List<ZipOperation>();
            Settings.CopyAndZipSettings.PostBuildZipOperations.Add(operation);
            // Both lists changed, so both Update methods are called.
            Settings.UpdatePreBuildZipOperations();
            Settings.UpdatePostBuildZipOperations();
        }

        #endregion

        #region PostBuild

        public CopyOperation SelectedPostBuildCopyOperation
        {
            get => _selectedPostBuildCopyOperation;
            set
            {
                // Same six-command refresh as the pre-build copy list, here feeding the post-build
                // copy commands.
                _selectedPostBuildCopyOperation = value;
                RaisePropertyChanged(() => SelectedPostBuildCopyOperation);
                ModifyPostBuildCopyOperations.RaiseCanExecuteChanged();
                DeletePostBuildCopyOperation.RaiseCanExecuteChanged();
                MovePostBuildCopyOperationUp.RaiseCanExecuteChanged();
                MovePostBuildCopyOperationDown.RaiseCanExecuteChanged();
                MoveCopyOperationToPre.RaiseCanExecuteChanged();
                DuplicatePostBuildCopyOperation.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPostBuildCopyOperation =>
            _addPostBuildCopyOperation ??= new RelayCommand(AddPostBuildCopyOperation_Execute, () => true);

        private void AddPostBuildCopyOperation_Execute()
        {
            // The helper's result is stored in res first, but the behaviour matches the pre-build
            // add: append only on true.
            var res = CopyZipOperationHelper.ManageCopyOperation(out CopyOperation copyOperation);
            if (res)
            {
                // Created on first use, since this list may be null in loaded settings.
                if (this.Settings.CopyAndZipSettings.PostBuildCopyOperations == null)
                    this.Settings.CopyAndZipSettings.PostBuildCopyOperations = new List<CopyOperation>();
                this.Settings.CopyAndZipSettings.PostBuildCopyOperations.Add(copyOperation);
                this.Settings.UpdatePostBuildCopyOperations();
            }
        }

        public RelayCommand ModifyPostBuildCopyOperations =>
            _modifyPostBuildCopyOperations ??=
                new RelayCommand(ModifyPostBuildCopyOperations_Execute, () => SelectedPostBuildCopyOperation != null);

        private void ModifyPostBuildCopyOperations_Execute()
        {
            // The selected post-build step is handed to the helper for editing. A true return is
            // required before anything is written.
            if (CopyZipOperationHelper.ManageCopyOperation(out CopyOperation copyOperation,
                SelectedPostBuildCopyOperation))
            {
                if (this.Settings.CopyAndZipSettings.PostBuildCopyOperations == null)
                    this.Settings.CopyAndZipSettings.PostBuildCopyOperations = new List<CopyOperation>();
                // The slot of the current selection is found and overwritten with the helper's
                // result.
                var index =
                    this.Settings.CopyAndZipSettings.PostBuildCopyOperations.IndexOf(SelectedPostBuildCopyOperation);
                this.Settings.CopyAndZipSettings.PostBuildCopyOperations[index] = copyOperation;
                this.Settings.UpdatePostBuildCopyOperations();
            }
        }

        public RelayCommand DuplicatePostBuildCopyOperation =>
            _duplicatePostBuildCopyOperation ??=
                new RelayCommand(DuplicatePostBuildCopyOperation_Execute,
                    () => SelectedPostBuildCopyOperation != null);

        private void DuplicatePostBuildCopyOperation_Execute()
        {
            // The duplicate gets a fresh Guid and a " Copy" suffix and is appended at the end of
            // the post-build list.
            var operation = SelectedPostBuildCopyOperation.DeepClone();
            operation.Id = Guid.NewGuid();
            operation.Name += " Copy";
            Settings.CopyAndZipSettings.PostBuildCopyOperations.Add(operation);
            Settings.UpdatePostBuildCopyOperations();
        }

        public RelayCommand DeletePostBuildCopyOperation =>
            _deletePostBuildCopyOperation ??=
                new RelayCommand(DeletePostBuildCopyOperation_Execute,
                    () => SelectedPostBuildCopyOperation != null);

        private void DeletePostBuildCopyOperation_Execute()
        {
            // Only a Yes answer removes the selected post-build step.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPostBuildCopyOperation.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.CopyAndZipSettings.PostBuildCopyOperations.Remove(SelectedPostBuildCopyOperation);
                this.Settings.UpdatePostBuildCopyOperations();
            }
        }

        public RelayCommand MovePostBuildCopyOperationUp =>
            _movePostBuildCopyOperationUp ??=
                new RelayCommand(MovePostBuildCopyOperationUp_Execute, MovePostBuildCopyOperationUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is at index 0.
        /// </summary>
        private bool MovePostBuildCopyOperationUp_CanExecute()
        {
            if (SelectedPostBuildCopyOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PostBuildCopyOperations.IndexOf(SelectedPostBuildCopyOperation) == 0)
                return false;
            return true;
        }

        private void MovePostBuildCopyOperationUp_Execute()
        {
            // Removes the selected step and inserts its deep clone at index - 1; for index 3 the
            // clone lands at 2.
            var index = Settings.CopyAndZipSettings.PostBuildCopyOperations.IndexOf(SelectedPostBuildCopyOperation);
            var item = SelectedPostBuildCopyOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildCopyOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PostBuildCopyOperations.Insert(index - 1, item);
            Settings.UpdatePostBuildCopyOperations();
            // The selection is moved to the clone so Up and Down re-evaluate for the new position.
            SelectedPostBuildCopyOperation = Settings.CopyAndZipSettings.PostBuildCopyOperations.ElementAt(index - 1);
        }


        public RelayCommand MovePostBuildCopyOperationDown =>
            _movePostBuildCopyOperationDown ??=
                new RelayCommand(MovePostBuildCopyOperationDown_Execute, MovePostBuildCopyOperationDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is already last.
        /// </summary>
        private bool MovePostBuildCopyOperationDown_CanExecute()
        {
            if (SelectedPostBuildCopyOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PostBuildCopyOperations.IndexOf(SelectedPostBuildCopyOperation) + 1 >=
                Settings.CopyAndZipSettings.PostBuildCopyOperations.Count)
                return false;
            return true;
        }

        private void MovePostBuildCopyOperationDown_Execute()
        {
            // Removes the selected step and inserts its deep clone at index + 1; for index 0 the
            // clone lands at 1.
            var index = Settings.CopyAndZipSettings.PostBuildCopyOperations.IndexOf(SelectedPostBuildCopyOperation);
            var item = SelectedPostBuildCopyOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildCopyOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PostBuildCopyOperations.Insert(index + 1, item);
            Settings.UpdatePostBuildCopyOperations();
            // The selection follows the clone so repeated clicks keep moving the same step.
            SelectedPostBuildCopyOperation = Settings.CopyAndZipSettings.PostBuildCopyOperations.ElementAt(index + 1);
        }

        public RelayCommand MoveCopyOperationToPre =>
            _moveCopyOperationToPre ??=
                new RelayCommand(MoveCopyOperationToPre_Execute,
                    () => SelectedPostBuildCopyOperation != null);

        private void MoveCopyOperationToPre_Execute()
        {
            // Reverse of MoveCopyOperationToPost_Execute. The clone keeps the original Id and is
            // appended to the end of the pre-build list, created if null.
            var operation = SelectedPostBuildCopyOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildCopyOperations.Remove(SelectedPostBuildCopyOperation);
            Settings.CopyAndZipSettings.PreBuildCopyOperations ??= new List<CopyOperation>();
            Settings.CopyAndZipSettings.PreBuildCopyOperations.Add(operation);
            // Both copy lists changed, so both Update methods run.
            Settings.UpdatePreBuildCopyOperations();
            Settings.UpdatePostBuildCopyOperations();
        }

        #endregion

        #region PostBuildZipOperation

        public ZipOperation SelectedPostBuildZipOperation
        {
            get => _selectedPostBuildZipOperation;
            set
            {
                // Refreshes the six post-build zip commands on each assignment.
                _selectedPostBuildZipOperation = value;
                RaisePropertyChanged(() => SelectedPostBuildZipOperation);
                ModifyPostBuildZipOperations.RaiseCanExecuteChanged();
                DeletePostBuildZipOperation.RaiseCanExecuteChanged();
                MovePostBuildZipOperationDown.RaiseCanExecuteChanged();
                MovePostBuildZipOperationUp.RaiseCanExecuteChanged();
                MoveZipOperationToPre.RaiseCanExecuteChanged();
                DuplicatePostBuildZipOperation.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPostBuildZipOperation =>
            _addPostBuildZipOperation ??= new RelayCommand(AddPostBuildZipOperation_Execute, () => true);

        private void AddPostBuildZipOperation_Execute()
        {
            // The zip step is appended only if the helper returns true.
            var res = CopyZipOperationHelper.ManageZipOperation(out ZipOperation zipOperation);
            if (res)
            {
                // Created on first use if the loaded settings left it null.
                if (this.Settings.CopyAndZipSettings.PostBuildZipOperations == null)
                    this.Settings.CopyAndZipSettings.PostBuildZipOperations = new List<ZipOperation>();
                this.Settings.CopyAndZipSettings.PostBuildZipOperations.Add(zipOperation);
                this.Settings.UpdatePostBuildZipOperations();
            }
        }

        public RelayCommand ModifyPostBuildZipOperations =>
            _modifyPostBuildZipOperations ??=
                new RelayCommand(ModifyPostBuildZipOperations_Execute, () => SelectedPostBuildZipOperation != null);

        private void ModifyPostBuildZipOperations_Execute()
        {
            // The selected post-build zip step is passed to the helper for editing, and the result
            // comes back through the out parameter.
            if (CopyZipOperationHelper.ManageZipOperation(out ZipOperation zipOperation,
                SelectedPostBuildZipOperation))
            {
                if (this.Settings.CopyAndZipSettings.PostBuildZipOperations == null)
                    this.Settings.CopyAndZipSettings.PostBuildZipOperations = new List<ZipOperation>();
                // The helper's result replaces the entry at the selection's index.
                var index =
                    this.Settings.CopyAndZipSettings.PostBuildZipOperations.IndexOf(SelectedPostBuildZipOperation);
                this.Settings.CopyAndZipSettings.PostBuildZipOperations[index] = zipOperation;
                this.Settings.UpdatePostBuildZipOperations();
            }
        }

        public RelayCommand DuplicatePostBuildZipOperation =>
            _duplicatePostBuildZipOperation ??=
                new RelayCommand(DuplicatePostBuildZipOperation_Execute,
                    () => SelectedPostBuildZipOperation != null);

        private void DuplicatePostBuildZipOperation_Execute()
        {
            // " Zip" suffix and a new Guid, appended at the end of the post-build zip list.
            var operation = SelectedPostBuildZipOperation.DeepClone();
            operation.Id = Guid.NewGuid();
            operation.Name += " Zip";
            Settings.CopyAndZipSettings.PostBuildZipOperations.Add(operation);
            Settings.UpdatePostBuildZipOperations();
        }

        public RelayCommand DeletePostBuildZipOperation =>
            _deletePostBuildZipOperation ??= new RelayCommand(DeletePostBuildZipOperation_Execute,
                () => SelectedPostBuildZipOperation != null);

        private void DeletePostBuildZipOperation_Execute()
        {
            // Only a Yes answer removes the selected post-build zip step.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPostBuildZipOperation.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.CopyAndZipSettings.PostBuildZipOperations.Remove(SelectedPostBuildZipOperation);
                this.Settings.UpdatePostBuildZipOperations();
            }
        }

        public RelayCommand MovePostBuildZipOperationUp =>
            _movePostBuildZipOperationUp ??= new RelayCommand(MovePostBuildZipOperationUp_Execute,
                MovePostBuildZipOperationUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is first.
        /// </summary>
        private bool MovePostBuildZipOperationUp_CanExecute()
        {
            if (SelectedPostBuildZipOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PostBuildZipOperations.IndexOf(SelectedPostBuildZipOperation) == 0)
                return false;
            return true;
        }

        private void MovePostBuildZipOperationUp_Execute()
        {
            // Removes the selected step and inserts its deep clone one place higher, e.g. index 1
            // moves to 0.
            var index = Settings.CopyAndZipSettings.PostBuildZipOperations.IndexOf(SelectedPostBuildZipOperation);
            var item = SelectedPostBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildZipOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PostBuildZipOperations.Insert(index - 1, item);
            Settings.UpdatePostBuildZipOperations();
            // The selection is re-pointed at the clone, which refreshes the dependent commands.
            SelectedPostBuildZipOperation = Settings.CopyAndZipSettings.PostBuildZipOperations.ElementAt(index - 1);
        }


        public RelayCommand MovePostBuildZipOperationDown =>
            _movePostBuildZipOperationDown ??= new RelayCommand(MovePostBuildZipOperationDown_Execute,
                MovePostBuildZipOperationDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when index + 1 reaches Count.
        /// </summary>
        private bool MovePostBuildZipOperationDown_CanExecute()
        {
            if (SelectedPostBuildZipOperation == null)
                return false;
            if (Settings.CopyAndZipSettings.PostBuildZipOperations.IndexOf(SelectedPostBuildZipOperation) + 1 >=
                Settings.CopyAndZipSettings.PostBuildZipOperations.Count)
                return false;
            return true;
        }

        private void MovePostBuildZipOperationDown_Execute()
        {
            // Removes the selected step and inserts its deep clone one place lower, e.g. index 0
            // moves to 1.
            var index = Settings.CopyAndZipSettings.PostBuildZipOperations.IndexOf(SelectedPostBuildZipOperation);
            var item = SelectedPostBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildZipOperations.RemoveAt(index);
            Settings.CopyAndZipSettings.PostBuildZipOperations.Insert(index + 1, item);
            Settings.UpdatePostBuildZipOperations();
            // The selection follows the clone to its new index.
            SelectedPostBuildZipOperation = Settings.CopyAndZipSettings.PostBuildZipOperations.ElementAt(index + 1);
        }

        public RelayCommand MoveZipOperationToPre =>
            _moveZipOperationToPre ??=
                new RelayCommand(MoveZipOperationToPre_Execute,
                    () => SelectedPostBuildZipOperation != null);

        private void MoveZipOperationToPre_Execute()
        {
            // The clone keeps its Id and is appended to the pre-build zip list, which is created
            // if null. The original leaves the post-build list.
            var operation = SelectedPostBuildZipOperation.DeepClone();
            Settings.CopyAndZipSettings.PostBuildZipOperations.Remove(SelectedPostBuildZipOperation);
            Settings.CopyAndZipSettings.PreBuildZipOperations ??= new List<ZipOperation>();
            Settings.CopyAndZipSettings.PreBuildZipOperations.Add(operation);
            // Both zip lists changed, so both Update methods run.
            Settings.UpdatePreBuildZipOperations();
            Settings.UpdatePostBuildZipOperations();
        }

        #endregion

        #region Prebuild

        public ShellExecution SelectedPreBuildShellExecution
        {
            get => _selectedPreBuildShellExecution;
            set
            {
                // Refreshes the six pre-build shell commands on each assignment.
                _selectedPreBuildShellExecution = value;
                RaisePropertyChanged(() => SelectedPreBuildShellExecution);
                ModifyPreBuildShellExecution.RaiseCanExecuteChanged();
                DeletePreBuildShellExecution.RaiseCanExecuteChanged();
                MovePreBuildShellExecutionUp.RaiseCanExecuteChanged();
                MovePreBuildShellExecutionDown.RaiseCanExecuteChanged();
                MoveShellExecutionToPost.RaiseCanExecuteChanged();
                DuplicatePreBuildShellExecution.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPreBuildShellExecution =>
            _addPreBuildShellExecution ??= new RelayCommand(AddPreBuildShellExecution_Execute, () => true);

        /// <summary>
        /// ShellExecutionHelper.ManageShellExecution edits a ShellExecution here. The step is
        /// appended only when it returns true.
        /// </summary>
        private void AddPreBuildShellExecution_Execute()
        {
            var res = ShellExecutionHelper.ManageShellExecution(out ShellExecution shellExcecution);
            if (res)
            {
                // Created on first use because loaded settings may leave the shell list null.
                if (this.Settings.ShellExecutionSettings.PreBuildExecutions == null)
                    this.Settings.ShellExecutionSettings.PreBuildExecutions = new List<ShellExecution>();
                this.Settings.ShellExecutionSettings.PreBuildExecutions.Add(shellExcecution);
                this.Settings.UpdatePreBuildShellExecutions();
            }
        }

        public RelayCommand ModifyPreBuildShellExecution =>
            _modifyPreBuildShellExecutions ??=
                new RelayCommand(ModifyPreBuildShellExecutions_Execute, () => SelectedPreBuildShellExecution != null);

        private void ModifyPreBuildShellExecutions_Execute()
        {
            // ShellExecutionHelper edits the selected step and returns its result through the out
            // parameter. Only a true return writes anything.
            if (ShellExecutionHelper.ManageShellExecution(out ShellExecution shellExecution
            , SelectedPreBuildShellExecution))
            {
                if (this.Settings.ShellExecutionSettings.PreBuildExecutions == null)
                    this.Settings.ShellExecutionSettings.PreBuildExecutions = new List<ShellExecution>();
                // The slot of the current selection is overwritten with the helper's result.
                var index =
                    this.Settings.ShellExecutionSettings.PreBuildExecutions.IndexOf(SelectedPreBuildShellExecution);
                this.Settings.ShellExecutionSettings.PreBuildExecutions[index] = shellExecution;
                this.Settings.UpdatePreBuildShellExecutions();
            }
        }

        public RelayCommand DuplicatePreBuildShellExecution =>
            _duplicatePreBuildShellExecution ??=
                new RelayCommand(DuplicatePreBuildShellExecution_Execute,
                    () => SelectedPreBuildShellExecution != null);

        private void DuplicatePreBuildShellExecution_Execute()
        {
            // Shell steps use an ID property rather than Id. The clone gets a new Guid there and a
            // " Copy" suffix, and is appended at the end.
            var shellExecution = SelectedPreBuildShellExecution.DeepClone();
            shellExecution.ID = Guid.NewGuid();
            shellExecution.Name += " Copy";
            Settings.ShellExecutionSettings.PreBuildExecutions.Add(shellExecution);
            Settings.UpdatePreBuildShellExecutions();
        }

        public RelayCommand DeletePreBuildShellExecution =>
            _deletePreBuildShellExecution ??=
                new RelayCommand(DeletePreBuildShellExecution_Execute,
                    () => SelectedPreBuildShellExecution != null);

        private void DeletePreBuildShellExecution_Execute()
        {
            // Only a Yes answer removes the selected pre-build shell step.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPreBuildShellExecution.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.ShellExecutionSettings.PreBuildExecutions.Remove(SelectedPreBuildShellExecution);
                this.Settings.UpdatePreBuildShellExecutions();
            }
        }

        public RelayCommand MovePreBuildShellExecutionUp =>
            _movePreBuildShellExecutionUp ??=
                new RelayCommand(MovePreBuildShellExecutionUp_Execute, MovePreBuildShellExecutionUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is at index 0.
        /// </summary>
        private bool MovePreBuildShellExecutionUp_CanExecute()
        {
            if (SelectedPreBuildShellExecution == null)
                return false;
            if (Settings.ShellExecutionSettings.PreBuildExecutions.IndexOf(SelectedPreBuildShellExecution) == 0)
                return false;
            return true;
        }

        private void MovePreBuildShellExecutionUp_Execute()
        {
            // Removes the selected shell step and inserts its deep clone at index - 1, so the step
            // runs one place earlier in the list order.
            var index = Settings.ShellExecutionSettings.PreBuildExecutions.IndexOf(SelectedPreBuildShellExecution);
            var item = SelectedPreBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PreBuildExecutions.RemoveAt(index);
            Settings.ShellExecutionSettings.PreBuildExecutions.Insert(index - 1, item);
            Settings.UpdatePreBuildShellExecutions();
            // The selection follows the clone so Up and Down re-evaluate for its new index.
            SelectedPreBuildShellExecution = Settings.ShellExecutionSettings.PreBuildExecutions.ElementAt(index - 1);
        }


        public RelayCommand MovePreBuildShellExecutionDown =>
            _movePreBuildShellExecutionDown ??=
                new RelayCommand(MovePreBuildShellExecutionDown_Execute, MovePreBuildShellExecutionDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is already last.
        /// </summary>
        private bool MovePreBuildShellExecutionDown_CanExecute()
        {
            if (SelectedPreBuildShellExecution == null)
                return false;
            if (Settings.ShellExecutionSettings.PreBuildExecutions.IndexOf(SelectedPreBuildShellExecution) + 1 >=
                Settings.ShellExecutionSettings.PreBuildExecutions.Count)
                return false;
            return true;
        }

        private void MovePreBuildShellExecutionDown_Execute()
        {
            // Removes the selected shell step and inserts its deep clone at index + 1.
            var index = Settings.ShellExecutionSettings.PreBuildExecutions.IndexOf(SelectedPreBuildShellExecution);
            var item = SelectedPreBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PreBuildExecutions.RemoveAt(index);
            Settings.ShellExecutionSettings.PreBuildExecutions.Insert(index + 1, item);
            Settings.UpdatePreBuildShellExecutions();
            // The selection moves to the clone at index + 1.
            SelectedPreBuildShellExecution = Settings.ShellExecutionSettings.PreBuildExecutions.ElementAt(index + 1);
        }

        public RelayCommand MoveShellExecutionToPost =>
            _moveShellExecutionToPost ??=
                new RelayCommand(MoveShellExecutionToPost_Execute,
                    () => SelectedPreBuildShellExecution != null);

        private void MoveShellExecutionToPost_Execute()
        {
            // The clone keeps its ID and is appended to the end of the post-build shell list,
            // created if null. The original is removed from the pre-build list.
            var operation = SelectedPreBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PreBuildExecutions.Remove(SelectedPreBuildShellExecution);
            Settings.ShellExecutionSettings.PostBuildExecutions ??= new List<ShellExecution>();
            Settings.ShellExecutionSettings.PostBuildExecutions.Add(operation);
            // Both shell lists changed, so both Update methods run.
            Settings.UpdatePreBuildShellExecutions();
            Settings.UpdatePostBuildShellExecutions();
        }

        #endregion

        #region PostBuild

        public ShellExecution SelectedPostBuildShellExecution
        {
            get => _selectedPostBuildShellExecution;
            set
            {
                // Refreshes the six post-build shell commands on each assignment.
                _selectedPostBuildShellExecution = value;
                RaisePropertyChanged(() => SelectedPostBuildShellExecution);
                ModifyPostBuildShellExecutions.RaiseCanExecuteChanged();
                DeletePostBuildShellExecution.RaiseCanExecuteChanged();
                MovePostBuildShellExecutionUp.RaiseCanExecuteChanged();
                MovePostBuildShellExecutionDown.RaiseCanExecuteChanged();
                MoveShellExecutionToPre.RaiseCanExecuteChanged();
                DuplicatePostBuildShellExecution.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddPostBuildShellExecution =>
            _addPostBuildShellExecution ??= new RelayCommand(AddPostBuildShellExecution_Execute, () => true);

        private void AddPostBuildShellExecution_Execute()
        {
            // The result goes to res first. The step is appended only when the helper returns
            // true.
            var res = ShellExecutionHelper.ManageShellExecution(out ShellExecution shellExcecution);
            if (res)
            {
                // Created on first use if the list is still null.
                if (this.Settings.ShellExecutionSettings.PostBuildExecutions == null)
                    this.Settings.ShellExecutionSettings.PostBuildExecutions = new List<ShellExecution>();
                this.Settings.ShellExecutionSettings.PostBuildExecutions.Add(shellExcecution);
                this.Settings.UpdatePostBuildShellExecutions();
            }
        }

        public RelayCommand ModifyPostBuildShellExecutions =>
            _modifyPostBuildShellExecutions ??=
                new RelayCommand(ModifyPostBuildShellExecutions_Execute, () => SelectedPostBuildShellExecution != null);

        private void ModifyPostBuildShellExecutions_Execute()
        {
            // The selected post-build shell step is handed to the helper. A true return is needed
            // before the list changes.
            if (ShellExecutionHelper.ManageShellExecution(out ShellExecution shellExecution
            , SelectedPostBuildShellExecution))
            {
                if (this.Settings.ShellExecutionSettings.PostBuildExecutions == null)
                    this.Settings.ShellExecutionSettings.PostBuildExecutions = new List<ShellExecution>();
                // The helper's result replaces the entry at the selection's index.
                var index =
                    this.Settings.ShellExecutionSettings.PostBuildExecutions.IndexOf(SelectedPostBuildShellExecution);
                this.Settings.ShellExecutionSettings.PostBuildExecutions[index] = shellExecution;
                this.Settings.UpdatePostBuildShellExecutions();
            }
        }

        public RelayCommand DuplicatePostBuildShellExecution =>
            _duplicatePostBuildShellExecution ??=
                new RelayCommand(DuplicatePostBuildShellExecution_Execute,
                    () => SelectedPostBuildShellExecution != null);

        private void DuplicatePostBuildShellExecution_Execute()
        {
            // New Guid in ID and a " Copy" suffix, appended at the end of the post-build shell
            // list.
            var operation = SelectedPostBuildShellExecution.DeepClone();
            operation.ID = Guid.NewGuid();
            operation.Name += " Copy";
            Settings.ShellExecutionSettings.PostBuildExecutions.Add(operation);
            Settings.UpdatePostBuildShellExecutions();
        }

        public RelayCommand DeletePostBuildShellExecution =>
            _deletePostBuildShellExecution ??=
                new RelayCommand(DeletePostBuildShellExecution_Execute,
                    () => SelectedPostBuildShellExecution != null);

        private void DeletePostBuildShellExecution_Execute()
        {
            // Only a Yes answer removes the selected post-build shell step.
            var res = MessageBox.Show("Do you realy want to delete " + SelectedPostBuildShellExecution.Name + "?",
                "Confirm",
                MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                this.Settings.ShellExecutionSettings.PostBuildExecutions.Remove(SelectedPostBuildShellExecution);
                this.Settings.UpdatePostBuildShellExecutions();
            }
        }

        public RelayCommand MovePostBuildShellExecutionUp =>
            _movePostBuildShellExecutionUp ??=
                new RelayCommand(MovePostBuildShellExecutionUp_Execute, MovePostBuildShellExecutionUp_CanExecute);

        /// <summary>
        /// Disabled with no selection or when the selection is first.
        /// </summary>
        private bool MovePostBuildShellExecutionUp_CanExecute()
        {
            if (SelectedPostBuildShellExecution == null)
                return false;
            if (Settings.ShellExecutionSettings.PostBuildExecutions.IndexOf(SelectedPostBuildShellExecution) == 0)
                return false;
            return true;
        }

        private void MovePostBuildShellExecutionUp_Execute()
        {
            // Removes the selected step and inserts its deep clone one place higher.
            var index = Settings.ShellExecutionSettings.PostBuildExecutions.IndexOf(SelectedPostBuildShellExecution);
            var item = SelectedPostBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PostBuildExecutions.RemoveAt(index);
            Settings.ShellExecutionSettings.PostBuildExecutions.Insert(index - 1, item);
            Settings.UpdatePostBuildShellExecutions();
            // The selection is re-pointed at the clone, refreshing Up and Down.
            SelectedPostBuildShellExecution = Settings.ShellExecutionSettings.PostBuildExecutions.ElementAt(index - 1);
        }


        public RelayCommand MovePostBuildShellExecutionDown =>
            _movePostBuildShellExecutionDown ??=
                new RelayCommand(MovePostBuildShellExecutionDown_Execute, MovePostBuildShellExecutionDown_CanExecute);

        /// <summary>
        /// Disabled with no selection or when index + 1 reaches Count.
        /// </summary>
        private bool MovePostBuildShellExecutionDown_CanExecute()
        {
            if (SelectedPostBuildShellExecution == null)
                return false;
            if (Settings.ShellExecutionSettings.PostBuildExecutions.IndexOf(SelectedPostBuildShellExecution) + 1 >=
                Settings.ShellExecutionSettings.PostBuildExecutions.Count)
                return false;
            return true;
        }

        private void MovePostBuildShellExecutionDown_Execute()
        {
            // Removes the selected step and inserts its deep clone one place lower.
            var index = Settings.ShellExecutionSettings.PostBuildExecutions.IndexOf(SelectedPostBuildShellExecution);
            var item = SelectedPostBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PostBuildExecutions.RemoveAt(index);
            Settings.ShellExecutionSettings.PostBuildExecutions.Insert(index + 1, item);
            Settings.UpdatePostBuildShellExecutions();
            // The selection follows the clone to index + 1.
            SelectedPostBuildShellExecution = Settings.ShellExecutionSettings.PostBuildExecutions.ElementAt(index + 1);
        }

        public RelayCommand MoveShellExecutionToPre =>
            _moveShellExecutionToPre ??=
                new RelayCommand(MoveShellExecutionToPre_Execute,
                    () => SelectedPostBuildShellExecution != null);

        private void MoveShellExecutionToPre_Execute()
        {
            // The clone keeps its ID and is appended to the pre-build shell list, created if null.
            // The original leaves the post-build list.
            var operation = SelectedPostBuildShellExecution.DeepClone();
            Settings.ShellExecutionSettings.PostBuildExecutions.Remove(SelectedPostBuildShellExecution);
            Settings.ShellExecutionSettings.PreBuildExecutions ??= new List<ShellExecution>();
            Settings.ShellExecutionSettings.PreBuildExecutions.Add(operation);
            // Both shell lists changed, so both Update methods are called, pre-build first.
            Settings.UpdatePreBuildShellExecutions();
            Settings.UpdatePostBuildShellExecutions();
        }

        #endregion

        #endregion


        
    }
}
