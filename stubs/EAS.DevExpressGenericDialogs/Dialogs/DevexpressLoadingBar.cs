// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DevExpress.Xpf.Core;

namespace EAS.DevExpressGenericDialogs.Dialogs
{
    /// <summary>
    /// A small progress window with a text, shown over the owner while work runs. Call from the UI
    /// thread. While it is shown DXSplashScreen.IsActive is true.
    /// </summary>
    public static class DevexpressLoadingBar
    {
        private static Window _window;
        private static TextBlock _text;
        private static ProgressBar _progress;

        /// <summary>The text last shown.</summary>
        public static string LastText { get; private set; }

        /// <summary>
        /// Shows the window, or updates it when it is shown already. Without a percentage the bar
        /// runs without end.
        /// </summary>
        public static void Show(string text, int? percentage = null, bool topmost = false, Window owner = null)
        {
            LastText = text;
            if (_window == null)
            {
                _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
                _progress = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100 };
                var panel = new StackPanel { Margin = new Thickness(16) };
                panel.Children.Add(_text);
                panel.Children.Add(_progress);
                _window = new Window
                {
                    Content = new Border { Child = panel, BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray },
                    Width = 360,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    WindowStartupLocation = owner != null && new WindowInteropHelper(owner).Handle != System.IntPtr.Zero
                        ? WindowStartupLocation.CenterOwner
                        : WindowStartupLocation.CenterScreen
                };
                if (_window.WindowStartupLocation == WindowStartupLocation.CenterOwner) _window.Owner = owner;
                _window.Show();
                DXSplashScreen.IsActive = true;
            }
            _window.Topmost = topmost;
            _text.Text = text;
            _progress.IsIndeterminate = !percentage.HasValue;
            if (percentage.HasValue) _progress.Value = percentage.Value;
        }

        public static void Hide()
        {
            if (_window == null) return;
            _window.Close();
            _window = null;
            DXSplashScreen.IsActive = false;
        }
    }
}
