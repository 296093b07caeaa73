// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Helper;

namespace EAS.DevExpressGenericDialogs.Dialogs
{
    /// <summary>A message with an icon above a read-only box holding a log text; shown through <see cref="Dialog"/>.</summary>
    public class MessageWithLogDialog
    {
        public MessageWithLogDialog(string title, string message, string log, Icon icon = null, Window owner = null)
        {
            var header = new DockPanel { Margin = new Thickness(10) };
            if (icon != null)
            {
                var image = new System.Windows.Controls.Image
                {
                    Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
                    Width = 32,
                    Height = 32,
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                DockPanel.SetDock(image, Dock.Left);
                header.Children.Add(image);
            }
            header.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
            DockPanel.SetDock(header, Dock.Top);

            var panel = new DockPanel();
            panel.Children.Add(header);
            panel.Children.Add(new TextBox
            {
                Text = log ?? "",
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Margin = new Thickness(10, 0, 10, 0)
            });

            Dialog = new DXDialog { Title = title, Width = 600, Height = 400, Content = panel };
            if (owner != null) Dialog.Owner = owner;
        }

        /// <summary>The window; its ShowDialog(MessageBoxButton) shows it and returns the pressed button.</summary>
        public DXDialog Dialog { get; }
    }

    /// <summary>A dialog listing log entries with their time, type and message.</summary>
    public class ExtendedLogDialog : DXDialog
    {
        private readonly ObservableCollection<LogEntry> _entries = new ObservableCollection<LogEntry>();

        public ExtendedLogDialog(string title, int height = 400, int width = 800, Window owner = null)
        {
            Title = title;
            Height = height;
            Width = width;
            if (owner != null) Owner = owner;
            var grid = new DataGrid { ItemsSource = _entries, IsReadOnly = true, AutoGenerateColumns = false, Margin = new Thickness(10, 10, 10, 0) };
            grid.Columns.Add(new DataGridTextColumn { Header = "Time", Binding = new System.Windows.Data.Binding(nameof(LogEntry.Time)) { StringFormat = "HH:mm:ss" } });
            grid.Columns.Add(new DataGridTextColumn { Header = "Type", Binding = new System.Windows.Data.Binding(nameof(LogEntry.Type)) });
            grid.Columns.Add(new DataGridTextColumn { Header = "Message", Binding = new System.Windows.Data.Binding(nameof(LogEntry.Message)), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            Content = grid;
        }

        public void AddLogEntries(IEnumerable<LogEntry> entries)
        {
            foreach (var entry in entries)
                _entries.Add(entry);
        }
    }
}
