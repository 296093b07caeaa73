// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using EAS.DevExpressGenericDialogs.Model;
using Microsoft.Win32;

namespace EAS.DevExpressGenericDialogs.Dialogs
{
    /// <summary>
    /// A dialog that asks for several values: each Add* call puts one labelled control in a new
    /// row (with its description as a grey hint beside it) and returns an element that reads what
    /// the user entered. A label marked with '*' is a necessary field.
    /// </summary>
    public class FormDialog : DXDialog
    {
        private const int DefaultWidth = 250;
        private readonly Grid _grid = new Grid();
        private readonly List<FrameworkElement> _initPending = new List<FrameworkElement>();

        public FormDialog(string title, string description = null, Window owner = null)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            if (owner != null) Owner = owner;

            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var panel = new StackPanel { Margin = new Thickness(10) };
            if (!string.IsNullOrEmpty(description))
                panel.Children.Add(new TextBlock { Text = description, TextWrapping = TextWrapping.Wrap, MaxWidth = 500, Margin = new Thickness(0, 0, 0, 10), HorizontalAlignment = HorizontalAlignment.Left });
            panel.Children.Add(_grid);
            Content = panel;

            // The controls are handed to the caller before they are shown; their Initialized event
            // waits until the window opens, so the caller can still subscribe to it.
            SourceInitialized += (s, e) =>
            {
                _initPending.ForEach(x => x.EndInit());
                _initPending.Clear();
            };
        }

        /// <summary>Shows the dialog with OK and Cancel and returns the pressed button.</summary>
        public new MessageBoxResult ShowDialog() => ShowDialog(MessageBoxButton.OKCancel);

        public CheckBoxFormElement AddCheckbox(string label, bool? isChecked = null, string description = null, int? sampleWidth = null, bool isNecessary = false)
        {
            var checkEdit = new CheckEdit { IsChecked = isChecked ?? false, VerticalAlignment = VerticalAlignment.Center };
            AddRow(label, checkEdit, description, null, sampleWidth, isNecessary);
            return new CheckBoxFormElement(checkEdit);
        }

        /// <summary>A text box; height and isMultiline make it a box for several lines.</summary>
        public TextBoxFormElement AddTextbox(string label, string text = null, string description = null, int? height = null, int? sampleWidth = null, bool isMultiline = false)
        {
            var textEdit = new TextEdit { Text = text ?? "" };
            if (isMultiline)
            {
                textEdit.AcceptsReturn = true;
                textEdit.TextWrapping = TextWrapping.Wrap;
                textEdit.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            AddRow(label, textEdit, description, height, sampleWidth ?? DefaultWidth, false);
            return new TextBoxFormElement(textEdit);
        }

        public PasswordBoxFormElement AddPasswordBox(string label, string password = null, string description = null, int? sampleWidth = null)
        {
            var passwordBox = new PasswordBox { Password = password ?? "" };
            AddRow(label, passwordBox, description, null, sampleWidth ?? DefaultWidth, false);
            return new PasswordBoxFormElement(passwordBox);
        }

        /// <summary>
        /// A path text box whose "..." button opens the picker for the type. isReplaceable tells
        /// that the text may hold path variables; the caller resolves them, so it changes nothing here.
        /// </summary>
        public PathSelectorFormElement AddPathSelector(string label, PathSelectorType type, string path = null, string description = null,
            bool? isReplaceable = null, int? defaultWidth = null, bool isNecessary = false, int? sampleWidth = null)
        {
            var buttonEdit = new ButtonEdit { Text = path ?? "" };
            buttonEdit.DefaultButtonClick += (s, e) =>
            {
                var picked = PickPath(type, buttonEdit.Text);
                if (picked != null) buttonEdit.Text = picked;
            };
            AddRow(label, buttonEdit, description, null, sampleWidth ?? defaultWidth ?? DefaultWidth, isNecessary);
            return new PathSelectorFormElement(buttonEdit);
        }

        /// <summary>A combo box of the enum's values; with allowNull it also offers an empty choice (null).</summary>
        public SelectionFormElement AddEnumCombobox<T>(string label, T? value = null, string description = null, int? sampleWidth = null,
            bool isNecessary = false, bool allowNull = true) where T : struct, System.Enum
        {
            var items = System.Enum.GetValues(typeof(T)).Cast<object>().ToList();
            if (allowNull) items.Insert(0, null);
            var comboBox = new ComboBox { ItemsSource = items, SelectedItem = value, MinHeight = 22 };
            AddRow(label, comboBox, description, null, sampleWidth ?? DefaultWidth, isNecessary);
            return new SelectionFormElement(() => comboBox.SelectedItem);
        }

        /// <summary>One radio button per item; the element gives the chosen item, or null.</summary>
        public SelectionFormElement AddRadioGroup(string label, string description = null, List<object> items = null, object selectedItem = null)
        {
            var panel = new StackPanel();
            var groupName = "RadioGroup" + _grid.RowDefinitions.Count;
            foreach (var item in items ?? new List<object>())
                panel.Children.Add(new RadioButton { Content = item, Tag = item, GroupName = groupName, IsChecked = Equals(item, selectedItem), Margin = new Thickness(0, 2, 0, 2) });
            AddRow(label, panel, description, null, null, false);
            return new SelectionFormElement(() => panel.Children.OfType<RadioButton>().FirstOrDefault(x => x.IsChecked == true)?.Tag);
        }

        /// <summary>A list with a check box per item, shown by its displayMember property; the element gives the ticked items.</summary>
        public CheckListBoxFormElement AddCheckListBox(string label, List<object> items, string description = null, int? height = null,
            int? sampleWidth = null, bool isNecessary = false, string displayMember = null)
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(ListBoxItem.IsSelected))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1),
                Mode = BindingMode.TwoWay
            });
            checkBox.SetBinding(ContentControl.ContentProperty, string.IsNullOrEmpty(displayMember) ? new Binding() : new Binding(displayMember));
            var listBox = new ListBox
            {
                ItemsSource = items,
                SelectionMode = SelectionMode.Multiple,
                ItemTemplate = new DataTemplate { VisualTree = checkBox },
                MaxHeight = 400
            };
            AddRow(label, listBox, description, height, sampleWidth ?? DefaultWidth, isNecessary);
            return new CheckListBoxFormElement(listBox);
        }

        private void AddRow(string label, FrameworkElement control, string description, int? height, int? width, bool isNecessary)
        {
            var row = _grid.RowDefinitions.Count;
            _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            if (!string.IsNullOrEmpty(label) || isNecessary)
                Place(new TextBlock { Text = label + (isNecessary ? " *" : ""), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 4, 10, 4) }, row, 0);

            control.BeginInit();
            _initPending.Add(control);
            control.Margin = new Thickness(0, 4, 0, 4);
            control.HorizontalAlignment = HorizontalAlignment.Left;
            if (height.HasValue) control.Height = height.Value;
            if (width.HasValue) control.Width = width.Value;
            Place(control, row, 1);

            if (!string.IsNullOrEmpty(description))
                Place(new TextBlock { Text = description, Foreground = Brushes.Gray, TextWrapping = TextWrapping.Wrap, MaxWidth = 250, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 4, 0, 4) }, row, 2);
        }

        private void Place(UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            _grid.Children.Add(element);
        }

        /// <summary>Opens the picker of the type at the current text's place; null when cancelled.</summary>
        private string PickPath(PathSelectorType type, string current)
        {
            var first = current?.Split(';').FirstOrDefault()?.Trim();
            var folder = Directory.Exists(first) ? first : string.IsNullOrEmpty(first) ? null : Path.GetDirectoryName(first);
            if (folder != null && !Directory.Exists(folder)) folder = null;

            switch (type)
            {
                case PathSelectorType.Folder:
                    var folderDialog = new OpenFolderDialog { InitialDirectory = folder };
                    return folderDialog.ShowDialog(this) == true ? folderDialog.FolderName : null;
                case PathSelectorType.SaveFile:
                    var saveDialog = new SaveFileDialog { InitialDirectory = folder, FileName = Path.GetFileName(first) ?? "" };
                    return saveDialog.ShowDialog(this) == true ? saveDialog.FileName : null;
                default:
                    var openDialog = new OpenFileDialog { InitialDirectory = folder, Multiselect = type == PathSelectorType.File };
                    return openDialog.ShowDialog(this) == true ? string.Join(";", openDialog.FileNames) : null;
            }
        }
    }
}
