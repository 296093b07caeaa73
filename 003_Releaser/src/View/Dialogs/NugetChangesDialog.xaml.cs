using System.Windows.Input;
using DevExpress.Xpf.Core;
using Releaser.ViewModel;

namespace Releaser.View.Dialogs
{
    /// <summary>
    /// Interaction logic for NugetChangesDialog.xaml
    /// </summary>
    public partial class NugetChangesDialog
    {
        private readonly ViewModelLocator _locator = new();

        public NugetChangesDialog()
        {
            InitializeComponent();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left Ctrl key counts; right Ctrl with E or N does nothing.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) && e.Key == Key.E)
                _locator.NugetChangesDialog?.SelectAll?.Execute(null);
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) && e.Key == Key.N)
                _locator.NugetChangesDialog?.SelectNone?.Execute(null);
        }
    }
}
