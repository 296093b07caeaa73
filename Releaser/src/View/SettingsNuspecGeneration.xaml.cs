/*
 * Code-behind for the nuspec generation settings. One handler picks a destination .nuspec through
 * a save dialog. The other delegates folder picking for the auto-generation source path to
 * CommonDialogs.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Releaser.Helper;
using DevExpress.Xpf.Editors;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SettingsNuspecGeneration.xaml
    /// </summary>
    public partial class SettingsNuspecGeneration : UserControl
    {
        public SettingsNuspecGeneration()
        {
            InitializeComponent();
        }

        private void NuspecPathSelector_OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            var dialog = new SaveFileDialog
            {
                DefaultExt = "*.nuspec",
                Filter = "Nuspec File|*.nuspec",
                Title = "Select Nuspec Destination"
            };

            // Unlike the other pickers, nothing is resolved from wildcards here; the dialog is
            // seeded only when the literal text is an existing file.
            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }

        private void AutoGenSourcePath_OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            CommonDialogs.OpenDirectoryPicker(sender, e);
        }
    }
}
