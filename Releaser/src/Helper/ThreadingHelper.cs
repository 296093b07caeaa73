/*
 * Lets any thread drive the DevExpress loading bar, message boxes and window locking by routing
 * each call to the dispatcher of Application.Current, running it directly when already on the UI
 * thread. Showing the bar disables the main window and sets a wait cursor, and hiding it undoes
 * this unless the UI should stay frozen. ShowDxMessageBox hides the bar around the prompt and
 * brings it back with its last text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;

namespace Releaser.Helper
{
    public static class ThreadingHelper
    {
        /// <summary>
        /// The log entry is written on the calling thread at once, while the bar update may run
        /// later through BeginInvoke.
        /// </summary>
        public static void ShowLoadingbar(string text, int? percentage = null, LogHelper logHelper = null)
        {
            logHelper?.AddLog(text, LogType.Information);
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                DevexpressLoadingBar.Show(text, percentage, false, Application.Current?.MainWindow);
                WaitAndLockMainWindow(true);

            });
        }

        /// <summary>
        /// The delegate gets the bar's last text and returns the text to show. A null delegate
        /// shows null text.
        /// </summary>
        public static void AppendLoadingbar(Func<string, string> onNewText)
        {
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                DevexpressLoadingBar.Show(onNewText?.Invoke(DevexpressLoadingBar.LastText), null, false, Application.Current?.MainWindow);
                WaitAndLockMainWindow(true);
            });
        }

        public static void ShowLoadingbar(string text, double current, double all, LogHelper logHelper = null)
        {
            // current 3 of all 8 gives 37, truncated by the cast. all of 0 gives 0.
            int percentage = all > 0 ? (int)(current / all * 100) : 0;
            logHelper?.AddLog(text, LogType.Information);
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                DevexpressLoadingBar.Show(text, percentage, false, Application.Current?.MainWindow);
                WaitAndLockMainWindow(true);
            });

        }

        /// <summary>
        /// Passing false hides the bar but keeps the main window disabled and the wait cursor set.
        /// </summary>
        public static void HideLoadingbar(bool unfreezeUi = true)
        {
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                DevexpressLoadingBar.Hide();
                WaitAndLockMainWindow(!unfreezeUi);
            });

        }

        public static MessageBoxResult ShowDxMessageBox(string message, string title, MessageBoxButton button, MessageBoxImage image = MessageBoxImage.Information, MessageBoxResult preSelect = MessageBoxResult.None)
        {
            // The overlay state is read before hiding, so the bar returns only if it was showing.
            // It returns without a percentage.
            bool isOverlayActive = DXSplashScreen.IsActive;

            HideLoadingbar();
            // This blocks until the user answers, even when called from a worker thread.
            MessageBoxResult result = Application.Current.Dispatcher.InvokeIfRequired(() => DXMessageBox.Show(message, title, button, image, preSelect));
            if (isOverlayActive)
            {
                ShowLoadingbar(DevexpressLoadingBar.LastText);
            }
            return result;
        }

        /// <summary>
        /// Runs the action at once on the UI thread; from other threads it is queued and the call
        /// returns without waiting. A null action does nothing.
        /// </summary>
        public static void BeginInvokeIfRequired(this Dispatcher dispatcher, Action operation)
        {
            if (operation == null) return;

            if (dispatcher.CheckAccess())
            {
                operation();
            }
            else
            {
                dispatcher.BeginInvoke(operation);
            }
        }

        /// <summary>
        /// Always waits for the result. A null operation returns default(T).
        /// </summary>
        public static T InvokeIfRequired<T>(this Dispatcher dispatcher, Func<T> operation)
        {
            if (operation == null) return default(T);

            if (dispatcher.CheckAccess())
            {
                return operation();
            }
            else
            {
                return dispatcher.Invoke(operation);
            }
        }

        public static void InvokeIfRequired(this Dispatcher dispatcher, Action operation)
        {
            if (operation == null) return;

            if (dispatcher.CheckAccess())
            {
                operation();
            }
            else
            {
                dispatcher.Invoke(operation);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs at once when called on the UI thread and otherwise blocks until
        /// done. True disables the main window and sets the app-wide wait cursor, and false
        /// restores both.
        /// </summary>
        public static void WaitAndLockMainWindow(bool isWait, bool includeActiveWindow = false)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.IsEnabled = !isWait;
                    Application.Current.MainWindow.Focusable = !isWait;
                }

                if (includeActiveWindow)
                {
                    // Picks the one window that reports IsActive, if any.
                    Window activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    if (activeWindow != null)
                    {
                        activeWindow.IsEnabled = !isWait;
                        activeWindow.Focusable = !isWait;
                    }
                }

                // Null clears the override, so elements show their own cursors again.
                Mouse.OverrideCursor = isWait ? Cursors.Wait : null;
            });
        }
    }
}
