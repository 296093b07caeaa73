using System.Windows;
using Releaser.Model.Settings;
using DevExpress.Xpf.Dialogs;
using ZENSANIA.DevExpressGenericDialogs.ViewModel;
using Releaser.Annotations;

namespace Releaser.Helper
{
    public static class CommonDialogs
    {

        /// <summary>
        /// Click handler. The sender must sit inside a TextEdit, because the cast and the parent
        /// lookup assume that.
        /// </summary>
        public static void OpenDirectoryPicker(object sender, RoutedEventArgs e)
        {          
                
                var textBox = ((FrameworkElement)sender).FindLogicalParent<DevExpress.Xpf.Editors.TextEdit>();

                var dataModel = textBox.DataContext as Settings;

                var folderBrowserDialog = new DXFolderBrowserDialog
                {
                    Description = textBox.ToolTip?.ToString(),
                    ShowNewFolderButton = false
                };

                // A rooted path opens as it is. A relative or blank path starts from the Settings
                // WorkingPath. If the DataContext is not Settings, the start path is just "\" plus
                // the text.
                if (System.IO.Path.IsPathRooted(textBox.Text))
                {
                    folderBrowserDialog.SelectedPath = textBox.Text;
                }
                else
                {
                    folderBrowserDialog.SelectedPath = dataModel?.WorkingPath + @"\" +
                                                     (string.IsNullOrWhiteSpace(textBox.Text)
                                                         ? ""
                                                         : textBox.Text);
                }


                var dialogResult = folderBrowserDialog.ShowDialog();

                if (dialogResult == true)
                {
                    // A selection under WorkingPath is stored relative to it; for example,
                    // WorkingPath C:\Work with selection C:\Work\bin\x stores "bin\x". Any other
                    // selection is stored as a full path.
                    if (dataModel?.WorkingPath != null &&
                        folderBrowserDialog.SelectedPath.StartsWith(dataModel.WorkingPath))
                        textBox.Text =
                            folderBrowserDialog.SelectedPath.Substring(dataModel.WorkingPath.Length).TrimStart('\\');
                    else
                        textBox.Text = folderBrowserDialog.SelectedPath;
                }                       
        }
    }
}
