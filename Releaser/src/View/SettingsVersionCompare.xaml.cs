/*
 * Lets the user pick DLL, executable, build-info JSON or folder paths for the version-compare
 * settings, writing each choice into the ButtonEdit that asked for it. All three handlers follow
 * the same steps: find the editor that raised the event, start the picker at the editor's current
 * path if that path exists, and copy the result back only when the user confirms.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SettingsVersionCompare.xaml
    /// </summary>
    public partial class SettingsVersionCompare
    {
        public SettingsVersionCompare()
        {
            InitializeComponent();
        }

        private void OpenDllExeFile(object sender, RoutedEventArgs e)
        {
            // The editor is taken from e.Source rather than sender, and any other source is
            // ignored, so the handler does nothing.
            if (e.Source is not ButtonEdit senderControl)
                return;

            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = "*.dll",
                Filter = "DLL File|*.dll|Executable|*.exe",
                Title = "Select DLL or Executable File"
            };

            // An empty or missing path is skipped, and the dialog then opens at its default
            // location.
            if (senderControl.Text != null && File.Exists(senderControl.Text))
                openFileDialog.FileName = senderControl.Text;

            // ShowDialog returns a nullable bool, so Cancel or closing the picker leaves the
            // editor's text unchanged.
            if (openFileDialog.ShowDialog() == true)
                senderControl.Text = openFileDialog.FileName;
        }

        private void OpenDllBuildInfoFile(object sender, RoutedEventArgs e)
        {
            if (e.Source is not ButtonEdit senderControl)
                return;

            // Only files ending in .json are listed.
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = "*.json",
                Filter = "Json File|*.json",
                Title = "Select Buildinfo.json file"
            };

            if (senderControl.Text != null && File.Exists(senderControl.Text))
                openFileDialog.FileName = senderControl.Text;

            if (openFileDialog.ShowDialog() == true)
                senderControl.Text = openFileDialog.FileName;
        }

        private void OpenDirectoryPicker(object sender, RoutedEventArgs e)
        {
            if (e.Source is not ButtonEdit senderControl)
                return;

            // If the editor's parent is not a LayoutItem, the label is null and the description
            // reads "Pick  folder".
            var folderBrowserDialog = new DXFolderBrowserDialog
            {
                Description =
                    $"Pick {(senderControl.Parent as DevExpress.Xpf.LayoutControl.LayoutItem)?.ActualLabel} folder",
                ShowNewFolderButton = true
            };

            // Directory.Exists guards against starting the browser at a folder that has since been
            // deleted.
            if (senderControl.Text != null && Directory.Exists(senderControl.Text))
                folderBrowserDialog.SelectedPath = senderControl.Text;

            if (folderBrowserDialog.ShowDialog() == true)
                senderControl.Text = folderBrowserDialog.SelectedPath;
        }
    }
}
