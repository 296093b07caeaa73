/*
 * Code-behind for a profile selection view. Pressing Enter confirms through the view model's Okay
 * command. Typing a letter or digit in the grid moves focus into the grid's search box.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using EAS.DevExpressGenericDialogs.Helper;
using Releaser.ViewModel;

namespace Releaser.View
{
    public partial class ProfileSelector
    {
        readonly ViewModelLocator _locator = new ViewModelLocator();

        public ProfileSelector()
        {
            InitializeComponent();
            // Focusing the grid on open sends the first key presses to Grid_OnKeyDown.
            ProfilesGrid.Focus();
        }

        private void Grid_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _locator.ProfileSelector.Okay.Execute(null);
            }
            else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // Focus moves only when the search box exists and does not already hold it.
                SearchControl sc = ProfilesGridTableView.SearchControl;
                if (sc?.IsKeyboardFocusWithin == false)
                {
                    sc.Focus();
                }
            }
        }
    }
}
