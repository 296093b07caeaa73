/*
 * Code-behind for the signing settings control. Its single handler lets the user browse for the
 * signtool executable and writes the chosen path back to the ButtonEdit after
 * ReplacementHelper.ReplaceVariables.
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
    /// Interaction logic for SettingsSigning.xaml
    /// </summary>
    public partial class SettingsSigning : UserControl
    {
        private readonly ViewModelLocator _locator = new ViewModelLocator();

        public SettingsSigning()
        {
            InitializeComponent();
        }

        private void PickSignToolPath_OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is ButtonEdit source))
                return;

            var dialog = new OpenFileDialog
            {
                DefaultExt = "*.exe",
                Filter = "Windows Signtool|signtool.exe",
                Title = "Pick Signtool Path"
            };
            if (!string.IsNullOrWhiteSpace(source.Text))
            {
                // Resolved against MainSettings so that text containing wildcards still opens the
                // dialog in the right folder and preselects the file name.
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
