/*
 * Shows path variables in a grid and copies the selected variable's name, wrapped in dollar signs,
 * to the clipboard. The copy can be started from a bar item or with Ctrl+C.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using Releaser.Model.Settings;

namespace Releaser.View
{
    public partial class PathVariablesWindow
    {
        public PathVariablesWindow(List<PathVariable> pathVariables)
        {
            InitializeComponent();
            // The grid shows the caller's list directly.
            GridControl.ItemsSource = pathVariables;
        }

        private void BarItem_OnItemClick(object sender, ItemClickEventArgs e)
        {
            if (GridControl.SelectedItem is PathVariable pathVariable)
            {
                // For example, a variable named Root is copied as $Root$.
                Clipboard.SetText($"${pathVariable.Name}$");
                e.Handled = true;
            }
        }

        private void GridControl_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left Ctrl key is checked here.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                if (e.Key == Key.C)
                {
                    if (GridControl.SelectedItem is PathVariable pathVariable)
                    {
                        Clipboard.SetText($"${pathVariable.Name}$");
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
