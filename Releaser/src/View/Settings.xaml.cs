/*
 * Code-behind for the profile settings window. The constructor fills the localization export combo
 * and titles the window with the current project name. The button handlers open Windows file or
 * folder dialogs for ButtonEdit fields. Each file handler seeds its dialog from the field text
 * after ReplacementHelper.ReplaceWildcards resolves it against _locator.Main.MainSettings, lets an
 * existing literal path override that, and on OK writes the chosen path back through
 * ReplacementHelper.ReplaceVariables; cancelling leaves the field unchanged.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Releaser.Helper;
using DevExpress.Xpf.Editors;
using ViewModelLocator = Releaser.ViewModel.ViewModelLocator;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings
    {
        /// <summary>
        /// Each window builds its own locator; the pickers read MainSettings through it to resolve
        /// wildcards in the field text.
        /// </summary>
        private readonly ViewModelLocator _locator = new ViewModelLocator();

        public Settings()
        {
            InitializeComponent();
            // The combo lists every value of the LocalizationExportType enum, in the order
            // Enum.GetValues returns them.
            LanguageExportType.ItemsSource = System.Enum.GetValues(typeof(EspContracts.ModelWCF.ParameterClasses.GetLocalizationParameter.LocalizationExportType));
            // If any link in the null-conditional chain is null, the name is null, and
            // concatenation yields "Profile Settings ()" instead of throwing.
            Title = "Profile Settings (" + _locator?.Main?.MainSettings?.Projectname + ")";
        }

        /// <summary>
        /// Closing this way counts as Cancel: the edited copy is dropped.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenDirectoryPicker(object sender, RoutedEventArgs e)
        {
            CommonDialogs.OpenDirectoryPicker(sender, e);
        }

        private void OpenNuspecFile(object sender, RoutedEventArgs e)
        {
            // e.Source is the routed element that raised the click; any source other than a
            // ButtonEdit ends the handler with no dialog.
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
                // Example: text resolving to C:\pkg\app.nuspec opens the dialog in C:\pkg with
                // app.nuspec preselected.
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            // Checked against the unresolved text: if it already names an existing file, it
            // replaces the file name set above.
            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            // ShowDialog returns bool?, so only an explicit OK (true) writes back; false or null
            // keeps the old text.
            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }

        private void OpenLogFile(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            // A save dialog, so the user may name a log file that does not exist yet.
            var dialog = new SaveFileDialog
            {
                DefaultExt = "*.log",
                Filter = "Log File|*.log",
                Title = "Select .log File"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }

        private void OpenGif(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            var dialog = new OpenFileDialog
            {
                DefaultExt = "*.gif",
                Filter = "Gifs|*.gif",
                Title = "Select .gif File"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }

        private void OpenVersionFile(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            // No DefaultExt here; the filter offers .dll and .exe entries, the first selected
            // initially.
            var dialog = new OpenFileDialog
            {
                Filter = "Dll|*.dll|EXE|*.exe",
                Title = "Select File"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
                dialog.FileName = Path.GetFileName(ReplacementHelper.ReplaceWildcards(source.Text, _locator.Main.MainSettings));
            }

            if (source.Text != null && File.Exists(source.Text))
                dialog.FileName = source.Text;


            if (dialog.ShowDialog() == true)
            {
                source.Text = ReplacementHelper.ReplaceVariables(dialog.FileName);
            }
        }
    }
}
