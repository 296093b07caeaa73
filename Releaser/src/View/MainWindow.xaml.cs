/*
 * Code-behind for the main window. The window is built while the main view model is flagged as
 * initializing. It then registers itself as the application's main window and shows the version
 * and profile in its title. An update check runs on a background task, and any resulting UI
 * changes are marshalled to the dispatcher. The update button repeats the check and runs the
 * update with a progress bar. On load the window subscribes to messenger messages that let view
 * models run actions on it or close it.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight.Messaging;
using Releaser.Helper;
using Releaser.Model;
using Releaser.ViewModel;
using SquirrelReleaseHelperStandard.Model;

namespace Releaser.View
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            var mainViewModel = new ViewModelLocator().Main;
            // IsInitializing is true exactly for the duration of InitializeComponent, covering
            // bindings set up while the XAML loads.
            mainViewModel.IsInitializing = true;
            InitializeComponent();
            mainViewModel.IsInitializing = false;
            System.Windows.Application.Current.MainWindow = this;
            Title = $"Releaser {Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3)} ({SettingsHelper.SelectedProfile?.Name})" ;
            // The check runs off the UI thread, so window changes go through
            // Dispatcher.BeginInvoke.
            Task.Factory.StartNew(() =>
            {
                var updateInformation = SettingsHelper.SquirrelUpdateHelper.CheckForUpdate(out var returnParameter);
                if (updateInformation.Successful && returnParameter.NewVersionAvailable)
                {

                    Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        // The text is appended with no leading space.
                        Title += "(Update Available)";
                        UpdateButton.Content = "Update to " + returnParameter?.FutureVersion;
                        DXMessageBox.Show($"There is an Update to version {returnParameter?.FutureVersion} available, please update as soon as possible. Shared profiles could loose settings and functionality if you are using an outdated version with them.", "Update Available", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));


                }
            });
        }

        private void UpdateApplicationClick(object sender, ItemClickEventArgs e)
        {
            // Unlike the startup check, this one runs on the UI thread inside the click handler.
            var updateInformation = SettingsHelper.SquirrelUpdateHelper.CheckForUpdate(out var returnParameter);
            if (!updateInformation.Successful)
            {
                ThreadingHelper.HideLoadingbar(true);
                DXMessageBox.Show($"Update Check Error:\n\n{updateInformation.ShortMessage}", "Update Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (returnParameter.NewVersionAvailable)
            {
                ThreadingHelper.ShowLoadingbar($"Updating Application", null);
                // The first callback feeds the progress value to the loading bar. The second hides
                // the bar and shows the completion message on the window's dispatcher.
                SettingsHelper.SquirrelUpdateHelper.UpdateWithProgress((progress) =>
                {
                    ThreadingHelper.ShowLoadingbar($"Updating Application", progress.Progress);
                }, (operationResult) =>
                {
                    ThreadingHelper.HideLoadingbar(true);
                    Dispatcher.Invoke(() =>
                    {
                        DXMessageBox.Show($"Update complete, please restart the application", "Update Complete", MessageBoxButton.OK, MessageBoxImage.Information);
                    });
                });

            }
            else
            {
                DXMessageBox.Show($"No new version available", "Update", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The action carried by an ExecuteInMainWindow message runs on this window's
            // dispatcher and receives the window as its argument.
            Messenger.Default.Register<ExecuteInMainWindow>(this, message =>
            {
                ThreadingHelper.InvokeIfRequired(this.Dispatcher, () =>
                {
                    message?.Action?.Invoke(this);
                });
            });

            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, nm =>
            {
                if (nm.Notification == "CloseMainWindow")
                {
                    // Only the view model bound to this window can close it, so close
                    // notifications from other senders are ignored.
                    if (nm.Sender == DataContext)
                    {
                        Close();
                    }
                }
            });
        }

        /// <summary>
        /// A changed selection of actions is an edit of the profile, which the view model stores.
        /// </summary>
        private void Actions_OnSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            new ViewModelLocator().Main.SettingsChanged.Execute(null);
        }

        private void MainWindow_OnUnloaded(object sender, RoutedEventArgs e)
        {
            
        }
    }

}
