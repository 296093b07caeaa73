using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : DXDialog
    {
    }
}
