/*
 * View model behind the nuspec generation settings screen. It edits the NuspecGenerationSettings
 * object reached through the locator's settings, and it manages three lists in it: auto-include
 * excludes, static nuspec files and dependencies. Add and Modify commands pass into one Manage
 * method per list. That method opens a FormDialog, filled from the selected item or left empty,
 * and on OK either updates the existing entry or appends a new one, then selects it. Each Selected
 * property setter re-queries the Modify and Remove commands, which are enabled only while
 * something is selected. Clear and every Remove ask for a Yes/No confirmation first.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NuGet.Packaging;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;

#endregion

namespace Releaser.ViewModel
    {
    /// <summary>
    ///     Viewmodel for the Setting Window
    /// </summary>
    public class SettingsNuspecGenerationViewModel : ViewModelBase
        {
        /// <summary>
        /// Every read and write of Settings goes through Locator.Settings.Settings, so the edits
        /// made here land in that settings object rather than in a copy held by this view model.
        /// </summary>
        public ViewModelLocator Locator = new ViewModelLocator();

        #region Construktor

        public SettingsNuspecGenerationViewModel()
            {
            }

        #endregion

        #region Commands

        /// <summary>
        ///     Tries to autofill some of the settings, which hasn't been set yet, in order to reduce workload
        /// </summary>
        private RelayCommand _tryAutoFill;

        /// <summary>
        /// Backing fields for the commands below; each public command property creates its
        /// RelayCommand on first access and returns the cached instance afterwards.
        /// </summary>
        private RelayCommand _clearSettings;
        private RelayCommand _addDefaultExcludes;
        private RelayCommand _addExclude;
        private RelayCommand _modifyExclude;
        private RelayCommand _removeExclude;
        private RelayCommand _addNuspecFile;
        private RelayCommand _modifyNuspecFile;
        private RelayCommand _removeNuspecFile;
        private RelayCommand _addDependency;
        private RelayCommand _modifyDependency;
        private RelayCommand _removeDependency;
        private RelayCommand _addExistingDependency;


        public NuspecGenerationSettings Settings
            {
            // When no nuspec settings exist yet, the getter creates an empty object and stores it,
            // so this property never returns null. Its lists can still be null, which is why the
            // add paths check them before adding.
            get => Locator.Settings.Settings.NuspecGenerationSettings ?? (Locator.Settings.Settings.NuspecGenerationSettings = new NuspecGenerationSettings());
            set
                {
                // Replacing the whole object and raising the change lets bindings switch to the
                // new instance; ClearSettings relies on this.
                Locator.Settings.Settings.NuspecGenerationSettings = value;
                RaisePropertyChanged(() => Settings);
                }
            }

        public NuspecDependency SelectedDependency
            {
            get => _selectedDependency;
            set
                {
                _selectedDependency = value;
                RaisePropertyChanged(() => SelectedDependency);
                // Modify and Remove can execute only with a selection, so their CanExecute is
                // re-queried here; without it their buttons would not follow the selection.
                ModifyDependency.RaiseCanExecuteChanged();
                RemoveDependency.RaiseCanExecuteChanged();
                }
            }

        public NuspecFile SelectedNuspecFile
            {
            get => _selectedNuspecFile;
            set
                {
                _selectedNuspecFile = value;
                RaisePropertyChanged(() => SelectedNuspecFile);
                // Same pattern as the dependency selection: the nuspec file commands depend on
                // SelectedNuspecFile being non-null.
                ModifyNuspecFile.RaiseCanExecuteChanged();
                RemoveNuspecFile.RaiseCanExecuteChanged();
                }
            }

        public string SelectedExclude
            {
            get => _selectedExclude;
            set
                {
                _selectedExclude = value;
                RaisePropertyChanged(() => SelectedExclude);
                // Same pattern for excludes: the Modify and Remove exclude commands are re-queried
                // on each selection change.
                ModifyExclude.RaiseCanExecuteChanged();
                RemoveExclude.RaiseCanExecuteChanged();
                }
            }


        public RelayCommand TryAutoFill => _tryAutoFill ?? (_tryAutoFill = new RelayCommand(TryAutoFill_Execute, () => true));

        private void TryAutoFill_Execute()
            {
            var settings = Locator.Settings.Settings;
            // Each field keeps a non-blank value and is filled only when it is blank. The order
            // matters: Title is filled first so PackageId can be derived from it, and PackageId
            // before the nuspec path, which ends in "PackageId.nuspec".
            Settings.Title = !string.IsNullOrWhiteSpace(Settings.Title) ? Settings.Title : settings.Projectname;
            Settings.PackageId = !string.IsNullOrWhiteSpace(Settings.PackageId) ? Settings.PackageId : Settings.Title.RemoveSpecialCharacters();
            // A blank Author or Owner gets a fixed company name, and a blank Language gets
            // "EN-GB".
            Settings.Author = !string.IsNullOrWhiteSpace(Settings.Author) ? Settings.Author : "Contoso Tooling Ltd";
            Settings.Owner = !string.IsNullOrWhiteSpace(Settings.Owner) ? Settings.Owner : "Contoso Tooling Ltd";
            Settings.Language = !string.IsNullOrWhiteSpace(Settings.Language) ? Settings.Language : "EN-GB";

            // Only the first solution's path is used. With no solutions, or a blank path,
            // NuspecFilePath is left untouched. For example, PackageId "MyApp" gives a file named
            // MyApp.nuspec in that solution folder.
            var path = settings.Solutions.FirstOrDefault()?.SolutionPath;
            if (!string.IsNullOrWhiteSpace(path))
                {
                Settings.NuspecFilePath = !string.IsNullOrWhiteSpace(Settings.NuspecFilePath) ? Settings.NuspecFilePath : $"{path.AddTrailingSlashes()}{Settings.PackageId}.nuspec";
                }
            // The auto-include folder defaults to the folder of the versioning file; when that
            // yields no folder, AutoIncludePath stays as it is.
            var versioningFolder = Path.GetDirectoryName(settings.FilePathForVersioning);
            if (!string.IsNullOrWhiteSpace(versioningFolder))
                {
                Settings.AutoIncludePath = !string.IsNullOrWhiteSpace(Settings.AutoIncludePath) ? Settings.AutoIncludePath : versioningFolder;
                }
            }

        public RelayCommand ClearSettings => _clearSettings ?? (_clearSettings = new RelayCommand(ClearSettings_Execute, () => true));

        private void ClearSettings_Execute()
            {
            // No is the default button, so pressing Enter does not wipe the settings. On Yes, a
            // fresh object replaces the old one through the Settings setter.
            if (MessageBoxResult.Yes == DXMessageBox.Show("Are you sure you want to clear alle Nuspec Generation settings?", "Confirm Delete", MessageBoxButton.YesNo,
                                                         MessageBoxImage.Warning, MessageBoxResult.No))
                {
                Settings = new NuspecGenerationSettings();
                }
            }


        public RelayCommand AddDefaultExcludes => _addDefaultExcludes ?? (_addDefaultExcludes = new RelayCommand(AddDefaultExcludes_Execute, () => true));

        private void AddDefaultExcludes_Execute()
            {
            // The exclude list may not exist yet, so it is created before the default pattern is
            // added.
            if (Settings.ExcludesFromAutoInclue == null)
                {
                Settings.ExcludesFromAutoInclue = new ObservableCollection<string>();
                }
            // "*.pdb" is appended without a duplicate check, so running this twice lists it twice.
            Settings.ExcludesFromAutoInclue.AddRange(new[] {"*.pdb"});
            }


        public RelayCommand AddExclude => _addExclude ?? (_addExclude = new RelayCommand(AddExclude_Execute, () => true));

        /// <summary>
        /// Passing null tells ManageExcludes to add a new entry instead of editing one.
        /// </summary>
        private void AddExclude_Execute() => ManageExcludes(null);

        public RelayCommand ModifyExclude => _modifyExclude ?? (_modifyExclude = new RelayCommand(ModifyExclude_Execute, () => SelectedExclude != null));

        private void ModifyExclude_Execute() => ManageExcludes(SelectedExclude);

        public RelayCommand RemoveExclude => _removeExclude ?? (_removeExclude = new RelayCommand(RemoveExclude_Execute, () => SelectedExclude != null));

        private void RemoveExclude_Execute()
            {
            if (MessageBoxResult.Yes == DXMessageBox.Show($"Are you sure you want to delete the exclude {SelectedExclude}?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning,
                                                         MessageBoxResult.No))
                {
                // Excludes are plain strings, so this removes the first entry equal to the
                // selected text.
                Settings.ExcludesFromAutoInclue.Remove(SelectedExclude);
                }
            }

        public RelayCommand AddNuspecFile => _addNuspecFile ?? (_addNuspecFile = new RelayCommand(AddNuspecFile_Execute, () => true));

        /// <summary>
        /// Passing null tells ManageNuspecFile to create a new entry.
        /// </summary>
        private void AddNuspecFile_Execute() => ManageNuspecFile(null);

        public RelayCommand ModifyNuspecFile =>
            _modifyNuspecFile ?? (_modifyNuspecFile = new RelayCommand(ModifyNuspecFile_Execute, () => SelectedNuspecFile != null));

        private void ModifyNuspecFile_Execute() => ManageNuspecFile(SelectedNuspecFile);

        public RelayCommand RemoveNuspecFile =>
            _removeNuspecFile ?? (_removeNuspecFile = new RelayCommand(RemoveNuspecFile_Execute, () => SelectedNuspecFile != null));

        private void RemoveNuspecFile_Execute()
            {
            // The question shows the selected file through its string conversion.
            if (MessageBoxResult.Yes == DXMessageBox.Show($"Are you sure you want to delete the nuspec file {SelectedNuspecFile}?", "Confirm Delete", MessageBoxButton.YesNo,
                                                         MessageBoxImage.Warning, MessageBoxResult.No))
                {
                Settings.StaticNuspecFiles.Remove(SelectedNuspecFile);
                }
            }


        public RelayCommand AddDependency => _addDependency ?? (_addDependency = new RelayCommand(AddDependency_Execute, () => true));

        /// <summary>
        /// Passing null tells ManageDependency to create a new dependency.
        /// </summary>
        private void AddDependency_Execute() => ManageDependency(null);

        public RelayCommand ModifyDependency => _modifyDependency ?? (_modifyDependency = new RelayCommand(ModifyDependency_Execute, () => SelectedDependency != null));

        private void ModifyDependency_Execute() => ManageDependency(SelectedDependency);

        public RelayCommand RemoveDependency => _removeDependency ?? (_removeDependency = new RelayCommand(RemoveDependency_Execute, () => SelectedDependency != null));

        private void RemoveDependency_Execute()
            {
            if (MessageBoxResult.Yes ==
                DXMessageBox.Show($"Are you sure you want to delete the dependency file {SelectedDependency}?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning,
                                 MessageBoxResult.No))
                {
                Settings.NuspecDependencies.Remove(SelectedDependency);
                }
            }




        public RelayCommand AddExistingDependency => _addExistingDependency ?? (_addExistingDependency = new RelayCommand(AddExistingDependency_Execute, () => true));

        private void AddExistingDependency_Execute()
            {
            // Gathering dependencies runs before the dialog opens, with a loading bar shown
            // meanwhile; the bar is hidden before the dialog appears.
            ThreadingHelper.ShowLoadingbar("Loading Nuget Dependencies");

            // The gathered entries are reduced to their values and sorted by Origin, then
            // PackageId, which gives the order of the check list.
            List<NuspecDependency> dependenciesByNuspec = NuspecGenerationHelper.GatherNugetDependencies(Locator.Settings.Settings, null, null).Select(x => x.Value).OrderBy(x => x.Origin).ThenBy(x => x.PackageId)
                                                                  .ToList();

            ThreadingHelper.HideLoadingbar(true);
            var dialog = new FormDialog("Select Nuget Dependency");

            // Items go into the check list as plain objects; after OK they are read back as
            // NuspecDependency through OfType.
            var dependencyCheckList = dialog.AddCheckListBox(null,dependenciesByNuspec.OfType<object>().ToList(),null , null, 400, false,"NameWithOrigin");

            var result = dialog.ShowDialog();
            // Only an explicit OK adds items. Cancel or close changes
            // nothing. Checked items are appended without comparing against dependencies already
            // in the list.
            if (result == MessageBoxResult.OK)
                Settings.NuspecDependencies.AddRange(dependencyCheckList.SelectedItems.OfType<NuspecDependency>());
            }


        #endregion


        /// <summary>
        /// A null or blank currentExclude means add; anything else means edit. When adding, an
        /// exact, case-sensitive match against existing entries skips duplicates. For example,
        /// entering "*.pdb" again adds nothing but still selects "*.pdb".
        /// </summary>
        void ManageExcludes(string currentExclude)
            {
            var dlg = new FormDialog("Add Exclude String", "Here you can ad exluded filenames, foldernames or complete filetypes(e.g. *.pdb)");
            var excludeString = dlg.AddTextbox("String",currentExclude);
            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                if (!string.IsNullOrWhiteSpace(currentExclude))
                    {
                    // The edit path runs only when an existing, selected exclude is passed in, so
                    // the list already exists here.
                    Settings.ExcludesFromAutoInclue.ReplaceDirectly(currentExclude, excludeString.Text);
                    }
                else
                    {
                    if (Settings.ExcludesFromAutoInclue == null)
                        {
                        Settings.ExcludesFromAutoInclue = new ObservableCollection<string>();
                        }
                    if (Settings.ExcludesFromAutoInclue.All(x => x != excludeString.Text))
                        {
                        Settings.ExcludesFromAutoInclue.Add(excludeString.Text);
                        }
                    }
                // The entered text is selected even when the add was skipped as a duplicate, so
                // the matching entry gets the focus.
                SelectedExclude = excludeString.Text;
                }
            }

        void ManageNuspecFile(NuspecFile nuspecFile)
            {
            var dlg = new FormDialog("Add Nuspec File", "Here you can add permanent Nuspec files, to be included in Nuget or Squirrel");
            // For a new file, Active and Content File start unchecked and the text fields start
            // empty.
            var activeCheck = dlg.AddCheckbox("Active", nuspecFile?.Active ?? false);
            var fileToInclude = dlg.AddPathSelector("SourceFile", PathSelectorType.OpenFile, nuspecFile?.FileSourcePath, "The source file in Release or Debug Folder");
            var destination = dlg.AddTextbox("Destination", nuspecFile?.NuspecDestinationPath, "The destination inside the Nuspec");
            var contentFile = dlg.AddCheckbox("Content File", nuspecFile?.ContentFile ?? false,
                                              "Contentfiles are files, who will be copied to the output directory, no matter which extension they have");
            // An empty destination shows a hint that the default lib\net452\ destination applies.
            destination.TextEdit.NullText = "Use default destination (lib\\net452\\)";
            // Checking Content File forces the destination to \contentFiles\any\any and locks the
            // box. Unchecking clears the box and unlocks it, falling back to the default
            // destination.
            contentFile.CheckEdit.EditValueChanged += (sender, args) =>
                                                      {
                                                      if (((DevExpress.Xpf.Editors.CheckEdit)sender).IsChecked == true)
                                                          {
                                                          destination.TextEdit.Text = "\\contentFiles\\any\\any";
                                                          destination.TextEdit.IsEnabled = false;
                                                          }
                                                      else
                                                          {
                                                          destination.TextEdit.Text = null;
                                                          destination.TextEdit.IsEnabled = true;
                                                          }
                                                      };


            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                // When editing, result is the same instance as nuspecFile, so its fields are
                // changed in place before ReplaceDirectly runs.
                var result = nuspecFile ?? new NuspecFile();


                result.Active = activeCheck.Checked == true;
                // Variables in the source path and destination are resolved on save; an empty
                // destination stays null through the null-conditional calls.
                result.FileSourcePath = fileToInclude.Path.ReplaceVariables();
                result.NuspecDestinationPath = destination?.Text?.ReplaceVariables();
                result.ContentFile = contentFile.Checked == true;

                if (nuspecFile != null)
                    {
                    Settings.StaticNuspecFiles.ReplaceDirectly(nuspecFile, result);
                    }
                else
                    {
                    if (Settings.StaticNuspecFiles == null)
                        {
                        Settings.StaticNuspecFiles = new ObservableCollection<NuspecFile>();
                        }
                    Settings.StaticNuspecFiles.Add(result);
                    }
                SelectedNuspecFile = result;
                }
            }


        void ManageDependency(NuspecDependency dependency)
            {
            var dlg = new FormDialog("Manage Nuspec Dependency", "Here you can add dependencies to other libraries");
            // Version is stored even when Auto Versioning is checked; the checkbox only disables
            // the text box.
            var packageId = dlg.AddTextbox("PackageID", dependency?.PackageId, "The exact package id of the depended library", null, 200);
            var version = dlg.AddTextbox("Version", dependency?.Version, "The exact package id of the depended library", null, 200);
            var autoVersioning = dlg.AddCheckbox("Auto Versioning", dependency?.AutoVersioning ?? false, "Try to get the dependency Version automatically");
            version.TextEdit.NullText = "No version dependency";
            var type = dlg.AddEnumCombobox<DependencyType>("Type", dependency?.DependencyType, "The type of the dependency", 200, true, false);

            // Initialized sets the version box's enabled state for a dependency that opens with
            // Auto Versioning already checked, and EditValueChanged keeps it in step when the user
            // toggles the box.
            autoVersioning.CheckEdit.Initialized += (sender, args) => version.TextEdit.IsEnabled = autoVersioning.CheckEdit.IsChecked != true;
            autoVersioning.CheckEdit.EditValueChanged += (sender, args) => version.TextEdit.IsEnabled = autoVersioning.CheckEdit.IsChecked != true;


            if (dlg.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                NuspecDependency result = dependency ?? new NuspecDependency();

                result.PackageId = packageId.Text;
                result.Version = version.Text;
                result.AutoVersioning = autoVersioning.Checked == true;
                // If no type is selected, the failed cast gives null, and GetValueOrDefault turns
                // that into the default DependencyType.
                result.DependencyType = (type.SelectedItem as DependencyType?).GetValueOrDefault();

                if (dependency != null)
                    {
                    Settings.NuspecDependencies.ReplaceDirectly(dependency, result);
                    }
                else
                    {
                    if (Settings.NuspecDependencies == null)
                        {
                        Settings.NuspecDependencies = new ObservableCollection<NuspecDependency>();
                        }
                    Settings.NuspecDependencies.Add(result);
                    }
                // Selecting the saved dependency highlights it and refreshes the Modify and Remove
                // commands through the setter.
                SelectedDependency = result;
                }
            }


        #region Private Members

        /// <summary>
        /// Backing fields for the selection properties. They are written only through those
        /// properties, so the command states are refreshed on every change.
        /// </summary>
        private NuspecDependency _selectedDependency;
        private NuspecFile _selectedNuspecFile;
        private string _selectedExclude;

        #endregion
        }
    }
