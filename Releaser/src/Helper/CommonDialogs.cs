/*
 * Handles a click on a folder-path editor by showing a folder-browser dialog titled with the label
 * of the enclosing layout item. It seeds the dialog with the editor's path and writes the chosen
 * folder back after variable replacement.
 */
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.LayoutControl;
using Releaser.ViewModel;
using DevExpress.Xpf.Editors;

namespace Releaser.Helper
{
    public static class CommonDialogs
    {
        private static readonly ViewModelLocator _locator = new ViewModelLocator();

        public static void OpenDirectoryPicker(object sender, RoutedEventArgs e)
        {
            if (e.Source is not ButtonEdit buttonEdit) return;
            // Stays empty when no LayoutItem ancestor is found, so the description reads "Pick
            // folder".
            var title = "";
            var parent = e.Source;
            while (true)
            {
                // Looks up any public property named Parent by reflection; the walk ends when that
                // property is absent or null.
                var parentObject = parent.GetType().GetProperties().FirstOrDefault(x => x.Name == "Parent")?.GetValue(parent);
                if (parentObject is LayoutItem layoutItem)
                {
                    title = layoutItem.ActualLabel.ToString();
                    break;
                }

                if (!(parentObject is { } po)) break;
                parent = po;
            }

            var folderDialog = new DXFolderBrowserDialog
            {
                Description = "Pick " + title + " folder",
                ShowNewFolderButton = true,
                SelectedPath = ReplacementHelper.ReplaceWildcards(buttonEdit.Text, _locator.Main.MainSettings)
            };

            // An existing directory typed literally takes precedence over the wildcard-expanded
            // path.
            if (buttonEdit.Text != null && Directory.Exists(buttonEdit.Text))
            {
                folderDialog.SelectedPath = buttonEdit.Text;
            }
            var result = folderDialog.ShowDialog();
            if (result == true)
            {
                // The editor changes only on OK.
                string folder = ReplacementHelper.ReplaceVariables(folderDialog.SelectedPath);
                buttonEdit.Text = folder;
            }
        }
    }
}
