using System.CodeDom.Compiler;
using DevExpress.Xpf.Core;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for ProfileSelector.xaml
    /// </summary>
    public partial class ProfileSelector : DXWindow
    {
    }
}
