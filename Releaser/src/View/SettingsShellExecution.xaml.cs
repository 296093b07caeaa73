using System.Windows.Controls;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SettingsShellExecution.xaml
    /// </summary>
    public partial class SettingsShellExecution : UserControl
    {
        /// <summary>
        /// Layout only; this control has no handlers of its own.
        /// </summary>
        public SettingsShellExecution()
        {
            InitializeComponent();
        }
    }
}
