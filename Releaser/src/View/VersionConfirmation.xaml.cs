/*
 * Shows a read-only grid of assembly versions so the user can confirm them, then closes.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for VersionConfirmation.xaml
    /// </summary>
    public partial class VersionConfirmation
    {
        public VersionConfirmation(List<AssemblyVersionChecker.Model.AssemblyVersionInfo> assemblyInfos)
        {
            InitializeComponent();
            // Sorting descending on the bool puts entries needing confirmation (true) first, and
            // LINQ's stable sort keeps the incoming order within each group.
            DllVersionsGrid.ItemsSource = assemblyInfos.OrderByDescending(x => x.NeedsConfirmation);
        }

        private void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
