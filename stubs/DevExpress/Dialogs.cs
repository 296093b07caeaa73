// Stand-in for DevExpress WPF, which no package registry serves: only the members Releaser calls.
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace DevExpress.Xpf.Dialogs
{
    /// <summary>File picker, shown with the WPF open-file dialog.</summary>
    public class DXOpenFileDialog
    {
        public string DefaultExt { get; set; }
        public string Filter { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; } = "";

        public bool? ShowDialog(Window owner)
        {
            var dialog = new OpenFileDialog { DefaultExt = DefaultExt, Filter = Filter, Title = Title, FileName = FileName };
            var result = dialog.ShowDialog(owner);
            if (result == true)
                FileName = dialog.FileName;
            return result;
        }
    }

    /// <summary>Folder picker, shown with the WPF open-folder dialog.</summary>
    public class DXFolderBrowserDialog
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
        /// <summary>The WPF folder dialog always lets the user create a folder; kept for the callers.</summary>
        public bool ShowNewFolderButton { get; set; }

        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog { Title = Description };
            if (!string.IsNullOrWhiteSpace(SelectedPath) && Directory.Exists(SelectedPath))
                dialog.InitialDirectory = SelectedPath;
            var result = dialog.ShowDialog();
            if (result == true)
                SelectedPath = dialog.FolderName;
            return result;
        }
    }
}
