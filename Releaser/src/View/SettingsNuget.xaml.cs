/*
 * Code-behind for the NuGet settings control, with two file pickers bound to ButtonEdit
 * default-button clicks: one for a .nuspec and one for a .dll. Both seed the dialog from the field
 * text resolved by ReplacementHelper.ReplaceWildcards against the main settings, let an existing
 * literal path override that, and on OK store the path after ReplacementHelper.ReplaceVariables.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Releaser.Helper;
using DevExpress.Xpf.Editors;
using ViewModelLocator = Releaser.ViewModel.ViewModelLocator;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SettingsNuget.xaml
    /// </summary>
    public partial class SettingsNuget
    {
        /// <summary>
        /// Supplies _locator.Main.MainSettings, which the wildcard resolution in both pickers
        /// reads.
        /// </summary>
        private readonly ViewModelLocator _locator = new ViewModelLocator();

        public SettingsNuget()
        {
            InitializeComponent();
        }

        private void OpenNuspecFile(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            var dialog = new OpenFileDialog
            {
                DefaultExt = "*.nuspec",
                Filter = "NugetSpecs|*.nuspec",
                Title = "Select .nuspec File"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            // The unresolved text wins when it already names a real file, replacing the file name
            // taken from the resolved text.
            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }

        private void OpenDllFile(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            // The filter restricts the listing to .dll files.
            var dialog = new OpenFileDialog
            {
                DefaultExt = "*.dll",
                Filter = "DLL File|*.dll",
                Title = "Select DLL File"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            // Cancelling or closing the dialog leaves the field untouched.
            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }
    }
}
