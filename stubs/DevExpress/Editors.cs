// Stand-in for DevExpress WPF, which no package registry serves: only the members Releaser calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public enum MaskType
    {
        None,
        Numeric
    }

    /// <summary>Text box whose EditValue follows its Text, with a grey NullText while empty and an optional numeric mask.</summary>
    public class TextEdit : TextBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TextEdit)d).OnEditValueChanged()));

        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(nameof(NullText), typeof(string), typeof(TextEdit),
            new PropertyMetadata(null, (d, e) => ((TextEdit)d).ShowNullText()));

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }

        /// <summary>Numeric lets only typed input through that still reads as a number.</summary>
        public MaskType MaskType { get; set; }

        /// <summary>Numeric format of the mask: "N0" or "D" take whole numbers only.</summary>
        public string Mask { get; set; }

        /// <summary>Kept for the callers; the text is shown as entered.</summary>
        public bool MaskUseAsDisplayFormat { get; set; }

        private void OnEditValueChanged()
        {
            var text = EditValue?.ToString() ?? "";
            if (Text != text)
                Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (EditValue?.ToString() != Text)
                EditValue = Text;
            ShowNullText();
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (MaskType == MaskType.Numeric)
            {
                var text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
                var whole = Mask != null && (Mask.StartsWith("D", StringComparison.OrdinalIgnoreCase) || Mask.Length == 2 && Mask.EndsWith("0"));
                var ok = text == "-" || (whole
                    ? long.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out _)
                    : decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _));
                if (!ok)
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }

        private void ShowNullText()
        {
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(NullText))
                Background = new VisualBrush(new TextBlock { Text = NullText, Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) })
                {
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Center,
                    Stretch = Stretch.None
                };
            else if (Background is VisualBrush)
                ClearValue(BackgroundProperty);
        }
    }

    /// <summary>Text edit with a "..." button on its right that raises DefaultButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        public static readonly RoutedEvent DefaultButtonClickEvent = EventManager.RegisterRoutedEvent(
            nameof(DefaultButtonClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonEdit));

        public ButtonEdit()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, "...");
            button.SetValue(PaddingProperty, new Thickness(6, 0, 6, 0));
            button.SetValue(FocusableProperty, false);
            dock.AppendChild(button);
            dock.AppendChild(new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost"));
            border.AppendChild(dock);
            Template = new ControlTemplate(typeof(ButtonEdit)) { VisualTree = border };

            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(DefaultButtonClickEvent, this));
            }));
        }

        public event RoutedEventHandler DefaultButtonClick
        {
            add => AddHandler(DefaultButtonClickEvent, value);
            remove => RemoveHandler(DefaultButtonClickEvent, value);
        }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>Check box whose EditValue follows IsChecked and raises EditValueChanged.</summary>
    public class CheckEdit : CheckBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(CheckEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(EditValueChanged), RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(CheckEdit));

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add => AddHandler(EditValueChangedEvent, value);
            remove => RemoveHandler(EditValueChangedEvent, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsCheckedProperty && !Equals(EditValue, IsChecked))
                EditValue = IsChecked;
            else if (e.Property == EditValueProperty)
            {
                var isChecked = EditValue as bool?;
                if (!Equals(IsChecked, isChecked))
                    IsChecked = isChecked;
                RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent));
            }
        }
    }

    /// <summary>Search box above a grid; the grid's TableView filters its rows by the text.</summary>
    public class SearchControl : TextEdit
    {
        public SearchControl()
        {
            NullText = "Search";
        }
    }

    /// <summary>List box whose ItemsSource, SelectedItem, SelectedItems, DisplayMember and SelectionMode can be bound.</summary>
    public class ListBoxEdit : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ListBoxEdit),
            new PropertyMetadata(null, (d, e) => ((ListBoxEdit)d).OnItemsSourceChanged()));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(ListBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ListBoxEdit)d).ApplySelection()));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ListBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ListBoxEdit)d).ApplySelection()));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(ListBoxEdit),
            new PropertyMetadata(null, (d, e) => ((ListBoxEdit)d)._list.DisplayMemberPath = (string)e.NewValue));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionMode), typeof(ListBoxEdit),
            new PropertyMetadata(SelectionMode.Single, (d, e) => ((ListBoxEdit)d)._list.SelectionMode = (SelectionMode)e.NewValue));

        private readonly ListBox _list = new ListBox();
        private bool _syncing;

        public ListBoxEdit()
        {
            Content = _list;
            Focusable = false;
            _list.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != _list) return;
                e.Handled = true;
                if (_syncing) return;
                _syncing = true;
                SelectedItems = _list.SelectedItems.Cast<object>().ToList();
                SelectedItem = _list.SelectedItem;
                _syncing = false;
            };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The (first) selected item; in a single-selection list it decides the selection when set.</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>The selected items; a new list is handed back on each change of the selection.</summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public string DisplayMember
        {
            get => (string)GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        private void OnItemsSourceChanged()
        {
            var syncing = _syncing;
            _syncing = true;
            _list.ItemsSource = ItemsSource;
            _syncing = syncing;
            ApplySelection();
        }

        private void ApplySelection()
        {
            if (_syncing) return;
            _syncing = true;
            var multiple = _list.SelectionMode != SelectionMode.Single;
            SelectionSync.Select(_list, _list.SelectedItems, multiple || SelectedItem == null ? SelectedItems : new[] { SelectedItem }, multiple);
            _syncing = false;
            // As WPF's own selectors do, a single selection that is not among the items (after the list
            // changed, or bound in from an earlier list in a reopened dialog) is dropped. This waits
            // until a binding has finished passing the value in, so that the binding gets null.
            if (!multiple && SelectedItem != null && _list.SelectedItem == null)
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (SelectedItem != null && !_list.Items.Contains(SelectedItem))
                        SetCurrentValue(SelectedItemProperty, null);
                }));
        }
    }

    /// <summary>Puts a bound list of items into a selector's selection.</summary>
    internal static class SelectionSync
    {
        internal static void Select(Selector selector, IList selectorItems, IEnumerable wanted, bool multiple)
        {
            var items = wanted?.Cast<object>().Where(selector.Items.Contains).ToList() ?? new List<object>();
            if (!multiple)
            {
                selector.SelectedItem = items.FirstOrDefault();
                return;
            }
            selectorItems.Clear();
            foreach (var item in items)
                selectorItems.Add(item);
        }
    }
}
