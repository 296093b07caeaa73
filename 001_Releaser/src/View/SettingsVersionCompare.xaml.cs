using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for SettingsVersionCompare.xaml
    /// </summary>
    public partial class SettingsVersionCompare : UserControl
    {
    }
}
