using System.Windows;
using System.Windows.Controls;
using Releaser.Model.PathVariables;
using System.CodeDom.Compiler;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for PathVariablesWindow.xaml
    /// </summary>
    public partial class PathVariablesWindow : Window
    {
    }
}
