/*
 * Sets up the WPF application at startup. It fixes the UI culture, applies the theme and system
 * settings, and parses the command-line arguments into StartupArguments. It then decides whether
 * to open the main window directly. A profile name that matches a loaded profile becomes
 * SettingsHelper.SelectedProfile, and StartupUri is pointed at the main window. In every other
 * case StartupUri is left as it is. Unhandled dispatcher exceptions are shown in an exception
 * dialog.
 */
using System;
using System.Linq;
using System.Threading;
using System.Globalization;
using CommandLine;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Model;
using Releaser.Helper;
using Releaser.Model;
using Releaser.ViewModel;

namespace Releaser
{
    public partial class App
    {
        public StartupArguments StartupArguments { get; set; }

        private void OnAppStartup(object sender, System.Windows.StartupEventArgs e)
        {
            var cultureTemp = CultureInfo.CreateSpecificCulture("en-DE");
            // Both the current thread and the default for new threads get the same UI culture, so
            // threads started later format UI text the same way.
            Thread.CurrentThread.CurrentUICulture = cultureTemp;
            CultureInfo.DefaultThreadCurrentUICulture = cultureTemp;
            ApplicationThemeHelper.UpdateApplicationThemeName();
            SettingsHelper.LoadSystemSettings();

            // WithParsed runs only when parsing succeeds. On failure StartupArguments stays null,
            // which StartApplication tolerates through its null-conditional access.
            Parser.Default.ParseArguments<StartupArguments>(e.Args)
                .WithParsed(x => StartupArguments = x);
            StartApplication();
        }


        private void App_OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Any exception thrown while showing the dialog is discarded here.
            try
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    var exceptionDialog = new ExceptionDialog(e.Exception, SaveErrorReportType.AutomaticAllAsTemp);
                    exceptionDialog.ShowDialog();
                });
            }
            catch
            {

            }
        }

        private void StartApplication()
        {
            var profile = StartupArguments?.ProfileName;
            if (!string.IsNullOrWhiteSpace(profile))
            {
                var profiles = SettingsHelper.LoadProfiles();
                // Names are compared exactly and case-sensitively. If several profiles share a
                // name, the first one wins.
                var selectedProfile = profiles.FirstOrDefault(x => x.Name == profile);
                if (selectedProfile == null)
                {
                    DXMessageBox.Show($"Parameter \"profile\" was set, but the profile \"{profile}\" does not exist. Pleade check the startup args!", "Profile Not Found", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // Returning here skips setting StartupUri, so no main window is opened from
                    // this method.
                    return;
                }
                SettingsHelper.SelectedProfile = selectedProfile;
                StartupUri = new Uri("View/MainWindow.xaml", UriKind.Relative);

            }
        }
    }
}
