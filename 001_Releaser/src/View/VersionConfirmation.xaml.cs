using System.Windows;
using System.Windows.Controls;
using AssemblyVersionChecker.Model;
using System.CodeDom.Compiler;
using DevExpress.Xpf.Core;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for VersionConfirmation.xaml
    /// </summary>
    public partial class VersionConfirmation : DXDialog
    {
    }
}
