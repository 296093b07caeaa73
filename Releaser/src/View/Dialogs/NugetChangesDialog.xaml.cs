using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Releaser.Model;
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

        /// <summary>
        /// The row the user is on is the one the ignore / fix commands act on.
        /// </summary>
        private void GridControl_OnCurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            _locator.NugetChangesDialog.SelectedChange = e.NewItem as NugetChange;
        }

        /// <summary>
        /// Offers each project once; the empty entry shows all of them again.
        /// </summary>
        private void ProjectFilter_OnDropDownOpened(object sender, EventArgs e)
        {
            ProjectFilter.ItemsSource = new[] { "" }.Concat(_locator.NugetChangesDialog.Data?.Changes?.Select(x => x.Filename).Distinct() ?? Enumerable.Empty<string>()).ToList();
        }

        /// <summary>
        /// Shows only the changes of the chosen project.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var project = ProjectFilter.SelectedItem as string;
            ChangesGrid.View.Items.Filter = string.IsNullOrEmpty(project) ? null : x => (x as NugetChange)?.Filename == project;
        }

        /// <summary>
        /// A failed apply cancels, which keeps the dialog open.
        /// </summary>
        private void OnOkayClick(object sender, RoutedEventArgs e)
        {
            var args = new CancelEventArgs();
            _locator.NugetChangesDialog.OkayButtonCommand.Execute(args);
            if (!args.Cancel)
                Close();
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
