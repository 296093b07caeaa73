/*
 * Lets the user define shell commands in a form dialog and later runs the active ones as child
 * processes, logging each command line and its output. ManageShellExecution fills a ShellExecution
 * from the dialog, either a new one or the given one edited in place. Execute picks which saved
 * entries run, and ExecuteOperation starts each one, waits for it and checks its exit code.
 * Ungrouped entries run before grouped ones. An exception thrown by ExecuteOperation stops every
 * entry still waiting to run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.Native;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using Releaser.Model.Settings;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.Helper
{
    public static class ShellExecutionHelper
    {
        public static bool ManageShellExecution(out ShellExecution finishedShellExecution,ShellExecution shellExecution = null)
        {
            // When an existing entry is passed, that same instance is edited, so the caller's
            // object changes on OK. On Cancel no field is written, so it stays as it was.
            var model = shellExecution ?? new ShellExecution();

            // The title follows whether an entry was passed: null gives "Add Shell Execution",
            // anything else gives "Modify Shell Execution".
            var dialog = new FormDialog((shellExecution == null ? "Add": "Modify")+" Shell Execution");

            var active = dialog.AddCheckbox("Active:", model.Active);
            var name = dialog.AddTextbox("Name:", model.Name,null,null,300);
            var groupName = dialog.AddTextbox("Operation groupname:", model.GroupName, "To combine multiple processes in main view, you can set groupnames",null, 300);
            var description = dialog.AddTextbox("Description:", model.Description, null, 50, 300,true);

            var exePath = dialog.AddPathSelector("Executable Path:",PathSelectorType.File, model.PathToExecutable, "Path to the executable.", null, 300);
            var execPath = dialog.AddPathSelector("Execution Path:", PathSelectorType.Folder, model.ExecutingDirectory, "In wich path the execution takes place", null, 300);

            var arguments = dialog.AddTextbox("Arguments:", model.Arguments, "Arguments for the Execution", 50, 300,true);
            var useShell = dialog.AddCheckbox("Use ShellExecute:", model.UseShellExecute, "Uses ShellExecute for running the exe");
            var returnValidation = dialog.AddCheckbox("Validate Return:", model.ValidateReturnValue, "Checks the return value of the executed process, aborts if missmatch");
            // The return value is edited as text, and the mask below limits it to whole numbers so
            // it can be parsed back as an int on OK.
            var returnVal = dialog.AddTextbox("Default Return Value(int)", model.DefaultRetunValue.ToString(), null, null, 300);
            returnVal.TextEdit.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric;
            returnVal.TextEdit.Mask = "N0";
            returnVal.TextEdit.MaskUseAsDisplayFormat = true;
          
            // Only OK copies the control values into the model; any other result leaves
            // finishedShellExecution null and returns false.
            if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Checkboxes report a nullable value, and an unset state is stored as false.
                model.Active = active.Checked ?? false;
                model.Name = name.Text;
                model.GroupName = groupName.Text;
                model.Description = description.Text;
                model.UseShellExecute = useShell.Checked ?? false;
                // Paths are passed through ReplaceVariables when saved, and ExecuteOperation
                // passes them through ReplaceWildcards again when the command runs.
                model.PathToExecutable = exePath.Path.ReplaceVariables();
                model.ExecutingDirectory = execPath.Path.ReplaceVariables();
                model.Arguments = arguments.Text;
                model.ValidateReturnValue = returnValidation.Checked ?? false;
                // Text that does not parse as an int, such as an empty box, is stored as 0.
                model.DefaultRetunValue = int.TryParse(returnVal.Text, out var returnValue)? returnValue:0;
                finishedShellExecution = model;
                return true;
            }


            finishedShellExecution = null;
            return false;
        }

        public static void Execute(Settings settings ,LogHelper logHelper,List<ShellExecution> shellExecutions, List<string> enabledGroups,bool uncategorizedEnabled)
        {
            ThreadingHelper.ShowLoadingbar("Executing ShellExecutions");
            // Entries with a blank group name count as uncategorized. They run in list order, and
            // only when uncategorizedEnabled is true. A null list yields null here, and nothing
            // runs.
            var uncategorized = shellExecutions?.Where(x => x.Active && string.IsNullOrWhiteSpace(x.GroupName))
                .ToList();
            if (uncategorizedEnabled&&uncategorized!=null && uncategorized.Any())
            {
                uncategorized.ForEach(operation =>
                {
                    ThreadingHelper.ShowLoadingbar($"Executing ShellExecution {operation.Name}");
                    ExecuteOperation(operation, logHelper, settings);
                });
            }

            // A grouped entry runs only when its group name is in enabledGroups, so a null
            // enabledGroups skips all of them. GroupBy keeps groups in order of first appearance:
            // for entries A(g1), B(g2), C(g1) the run order is A, C, B.
            var groupedShellExecutions = shellExecutions?.Where(x => x.Active && !string.IsNullOrWhiteSpace(x.GroupName) && enabledGroups !=null &&enabledGroups.Contains(x.GroupName )).GroupBy(x =>x.GroupName).ToList();
            if (groupedShellExecutions != null && groupedShellExecutions.Any())
            {
                groupedShellExecutions.ForEach(operation =>
                {
                    // The progress text names the group, not each entry inside it.
                    ThreadingHelper.ShowLoadingbar($"Executing ShellExecution {operation.Key}");
                    operation.ForEach(x =>
                    {
                        ExecuteOperation(x, logHelper,settings);
                    });
                });
            }
        }

        private static void ExecuteOperation(ShellExecution operation, LogHelper logHelper, Settings settings)
        {
            // Output can only be redirected without shell execute, so redirection follows
            // UseShellExecute. The process is disposed when the method returns or throws.
            using var process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = operation.PathToExecutable.ReplaceWildcards(settings),
                    Arguments = operation.Arguments.ReplaceWildcards(settings),
                    WorkingDirectory = operation.ExecutingDirectory.ReplaceWildcards(settings),
                    UseShellExecute = operation.UseShellExecute,
                    RedirectStandardOutput = !operation.UseShellExecute,
                    CreateNoWindow = true,
                    LoadUserProfile = true,

                }
            };
            logHelper.AddLog(
                "Shell Execute command:\"" + process?.StartInfo?.FileName + "\" " + process?.StartInfo?.Arguments +
                " Executed in:" + process?.StartInfo?.WorkingDirectory);
            // Each output line is passed to the log, including the final null that arrives when
            // the stream closes.
            process.OutputDataReceived += (sender, args) => { logHelper.AddLog(args?.Data); };
            process.ErrorDataReceived += (sender, args) =>
            {
                logHelper.AddLog(args?.Data, LogType.Error);
                
            };
            process.Start();
            // Async reading starts only when output is redirected, since BeginOutputReadLine
            // throws otherwise.
            if (!operation.UseShellExecute)
            {
                process.BeginOutputReadLine();
            }
            // This blocks the calling thread until the process ends, so entries run strictly one
            // after another.
            process.WaitForExit();
            // Example: with validation on, an expected value of 0 and exit code 3, the user is
            // asked. Yes moves on to the next entry. Any other answer hides the loading bar, logs
            // the error and throws, which ends Execute.
            if (operation.ValidateReturnValue && process.ExitCode != operation.DefaultRetunValue)
            {
                if (ThreadingHelper.ShowDxMessageBox(
                        $"Result of {operation.Name} was not {operation.DefaultRetunValue}.\n\nDo you want to continue anyway?",
                        "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    var exception =
                        $"Exit code from {operation.Name} was not {operation.DefaultRetunValue}. It was ({process.ExitCode})";
                    logHelper.AddLog(exception, LogType.Error);
                    throw new Exception(exception);
                }
            }
            
        }
    }
}
