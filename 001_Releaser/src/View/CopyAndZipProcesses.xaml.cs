using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Releaser.Model;
using Releaser.Model.Settings;

namespace Releaser.View
{
    /// <summary>
    ///     Interaction logic for CopyAndZipProcesses.xaml
    /// </summary>
    public partial class CopyAndZipProcesses : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first; it wires up the Loaded handler declared in the XAML.
        /// </summary>
        public CopyAndZipProcesses()
        {
            InitializeComponent();
        }
    }
}
