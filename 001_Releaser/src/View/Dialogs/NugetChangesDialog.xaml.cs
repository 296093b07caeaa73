using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace Releaser.View.Dialogs
{
    /// <summary>
    ///     Interaction logic for NugetChangesDialog.xaml
    /// </summary>
    public partial class NugetChangesDialog : DXDialog
    {
    }
}
