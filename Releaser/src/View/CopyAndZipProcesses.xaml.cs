/*
 * Code-behind for a view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Releaser.View
{
    public partial class CopyAndZipProcesses 
    {
        public CopyAndZipProcesses()
        {
            InitializeComponent();
        }
    }
}
