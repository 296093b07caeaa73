using System.CodeDom.Compiler;
using DevExpress.Xpf.Core;
using NugetPacker;
using Releaser.Cleanmaster;
using Releaser.Model;
using Releaser.Model.Logger;
using Releaser.Model.Logger.Listener;
using Releaser.Model.Settings;
using Releaser.ViewModel;

namespace Releaser.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXWindow
    {
    }
}
