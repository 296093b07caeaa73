/*
 * Hosts the system settings window, where an edited copy of the settings is either committed or
 * dropped depending on how the window closes. Closing with an OK result runs the view model's OK
 * command and passes it the closing event's arguments. Any other way of closing skips that
 * command. The editors for folders and the signtool path fill themselves from pickers that open at
 * the current value when it exists on disk.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using Releaser.Helper;
using Releaser.ViewModel;

namespace Releaser.View
{
    /// <summary>
    ///     Interaction logic for SystemSettingsView.xaml
    /// </summary>
    public partial class SystemSettingsView
    {
        private readonly ViewModelLocator _locator = new();

        /// <summary>
        /// Window field kept alongside the locator.
        /// </summary>
        private Window _oldOwner;

        public SystemSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only OK hands the edited copy to the view model, which stores and saves it.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Result == MessageBoxResult.OK)
                _locator.SystemSettings.OkButtonClick.Execute(e);
        }

        /// <summary>
        /// Closing this way counts as Cancel: the edited copy is dropped.
        /// </summary>
        private void OnSettingsCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenDirectoryPicker(object sender, RoutedEventArgs e)
        {
            if (e.Source is not ButtonEdit senderControl)
                return;

            // SelectedPath is first taken from the text as it stands, and the check below sets it
            // again only when that folder exists.
            var folderBrowserDialog = new DXFolderBrowserDialog
            {
                Description =
                    $"Pick {(senderControl.Parent as DevExpress.Xpf.LayoutControl.LayoutItem)?.ActualLabel} folder",
                SelectedPath = senderControl.Text,
                ShowNewFolderButton = true
            };

            if (senderControl.Text != null && Directory.Exists(senderControl.Text))
                folderBrowserDialog.SelectedPath = senderControl.Text;

            if (folderBrowserDialog.ShowDialog() == true)
                senderControl.Text = folderBrowserDialog.SelectedPath;
        }

        private void PickSignToolPath_OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (e.Source is not ButtonEdit senderControl)
                return;

            // The filter lists only files named signtool.exe, so other executables cannot be
            // picked from this dialog.
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = "*.exe",
                Filter = "Windows Signtool|signtool.exe",
                Title = "Pick Signtool Path"
            };

            if (senderControl.Text != null && File.Exists(senderControl.Text))
                openFileDialog.FileName = senderControl.Text;

            // The chosen path goes through ReplacementHelper.ReplaceVariables before it is stored,
            // so the editor holds that helper's result rather than the raw file name.
            if (openFileDialog.ShowDialog() == true)
                senderControl.Text = ReplacementHelper.ReplaceVariables(openFileDialog.FileName);
        }
    }
}
