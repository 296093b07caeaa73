using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SystemSettingsView.xaml
    /// </summary>
    public partial class SystemSettingsView : DXDialog
    {
        #region Fields

        /// <summary>
        /// Holds a window reference that nothing shown here assigns.
        /// </summary>
        private Window _oldOwner;

        #endregion Fields
    }
}
