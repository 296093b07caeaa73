using CommandLine;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Windows;
using Releaser.Model;
using Releaser.Model.Profiles;
using Releaser.Model.Settings;
using Releaser.ViewModel;
using FileManagement;

namespace Releaser
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// Initialized at construction, so readers never see null unless it is replaced with null.
        /// </summary>
        public StartupArguments StartupArguments { get; set; } = new StartupArguments();

        #endregion Properties
    }
}
