// Stand-in for DevExpress WPF, which no package registry serves: only the members Releaser calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        /// <summary>Only the declared Columns are shown.</summary>
        None,
        /// <summary>A column for each public property is added to the declared ones.</summary>
        AddNew
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(RoutedEvent routedEvent, object newItem) : base(routedEvent)
        {
            NewItem = newItem;
        }

        public object NewItem { get; }
    }

    /// <summary>A grid column showing the item property named by FieldName (a check box for bool properties).</summary>
    public class GridColumn : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(GridColumn),
            new PropertyMetadata(null, (d, e) => ((GridColumn)d).Changed?.Invoke()));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridColumn),
            new PropertyMetadata(null, (d, e) => ((GridColumn)d).Changed?.Invoke()));

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }

        /// <summary>Column caption; the FieldName when not set.</summary>
        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        internal event Action Changed;
    }

    /// <summary>
    /// Data grid that lists a GridControl's rows: a search box above it filters them, Enter and
    /// Ctrl+C reach KeyDown handlers, and RowCellMenuCustomizations form the row context menu.
    /// </summary>
    public class TableView : DataGrid
    {
        private bool _editing;

        public TableView()
        {
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            ClipboardCopyMode = DataGridClipboardCopyMode.None;
            SearchControl.TextChanged += (s, e) => Search(SearchControl.Text);
        }

        public SearchControl SearchControl { get; } = new SearchControl();

        public List<BarButtonItem> RowCellMenuCustomizations { get; } = new List<BarButtonItem>();

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (RowCellMenuCustomizations.Count == 0) return;
            var menu = new ContextMenu();
            foreach (var item in RowCellMenuCustomizations)
            {
                var menuItem = new MenuItem { Command = item.Command, CommandParameter = item.CommandParameter };
                menuItem.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding(nameof(item.Content)) { Source = item });
                menuItem.Click += (s, args) => item.RaiseItemClick();
                menu.Items.Add(menuItem);
            }
            ContextMenu = menu;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Outside editing, Enter is left to the view's KeyDown handlers instead of moving down a row.
            if (e.Key == Key.Enter && !_editing) return;
            base.OnKeyDown(e);
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            _editing = !e.Cancel;
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            _editing = e.Cancel;
        }

        /// <summary>Keeps the rows where a shown column's value contains the text (any case).</summary>
        private void Search(string text)
        {
            CommitEdit(DataGridEditingUnit.Row, true);
            if (!Items.CanFilter) return;
            var paths = Columns.OfType<DataGridBoundColumn>().Select(c => (c.Binding as Binding)?.Path?.Path)
                .Where(p => !string.IsNullOrEmpty(p)).ToList();
            Items.Filter = string.IsNullOrEmpty(text)
                ? null
                : item => paths.Select(p => item.GetType().GetProperty(p)?.GetValue(item)?.ToString())
                    .Any(v => v != null && v.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>
    /// Grid of ItemsSource rows, shown by its View (a TableView) under the view's search box.
    /// ItemsSource and SelectedItem can be bound; CurrentItemChanged tells of the focused row.
    /// </summary>
    [ContentProperty(nameof(Columns))]
    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(GridControl),
            new PropertyMetadata(null, (d, e) => ((GridControl)d).OnItemsSourceChanged()));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(GridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).OnSelectedItemChanged()));

        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(CurrentItemChanged), RoutingStrategy.Direct, typeof(CurrentItemChangedEventHandler), typeof(GridControl));

        private readonly DockPanel _panel = new DockPanel();
        private readonly List<DataGridColumn> _madeColumns = new List<DataGridColumn>();
        private TableView _view;
        private AutoGenerateColumnsMode _autoGenerateColumns;
        private bool _syncing;
        private object _currentItem;

        public GridControl()
        {
            Content = _panel;
            IsTabStop = false;
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (GridColumn column in e.NewItems ?? Array.Empty<GridColumn>())
                    column.Changed += BuildColumns;
                BuildColumns();
            };
            View = new TableView();
        }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        /// <summary>Focus given to the grid goes on to its rows, where the view's key handlers see the keys.</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                _view?.Focus();
        }

        public TableView View
        {
            get => _view;
            set
            {
                if (_view != null)
                {
                    _view.SelectionChanged -= OnViewSelectionChanged;
                    _view.CurrentCellChanged -= OnViewCurrentCellChanged;
                    _panel.Children.Clear();
                    _madeColumns.Clear();
                }
                _view = value;
                if (_view == null) return;
                DockPanel.SetDock(_view.SearchControl, Dock.Top);
                _panel.Children.Add(_view.SearchControl);
                _panel.Children.Add(_view);
                _view.AutoGenerateColumns = _autoGenerateColumns != AutoGenerateColumnsMode.None;
                _view.SelectionChanged += OnViewSelectionChanged;
                _view.CurrentCellChanged += OnViewCurrentCellChanged;
                OnItemsSourceChanged();
            }
        }

        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get => _autoGenerateColumns;
            set
            {
                _autoGenerateColumns = value;
                if (_view != null) _view.AutoGenerateColumns = value != AutoGenerateColumnsMode.None;
            }
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged
        {
            add => AddHandler(CurrentItemChangedEvent, value);
            remove => RemoveHandler(CurrentItemChangedEvent, value);
        }

        private void OnItemsSourceChanged()
        {
            if (_view == null) return;
            var syncing = _syncing;
            _syncing = true;
            _view.ItemsSource = ItemsSource;
            _syncing = syncing;
            BuildColumns();
            ApplySelection();
        }

        private void BuildColumns()
        {
            if (_view == null) return;
            foreach (var column in _madeColumns)
                _view.Columns.Remove(column);
            _madeColumns.Clear();
            var itemType = ItemsSource?.GetType().GetInterfaces()
                               .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                               .Select(i => i.GetGenericArguments()[0]).FirstOrDefault(t => t != typeof(object))
                           ?? ItemsSource?.Cast<object>().FirstOrDefault()?.GetType();
            foreach (var column in Columns)
            {
                var property = column.FieldName == null ? null : itemType?.GetProperty(column.FieldName);
                DataGridBoundColumn made = property?.PropertyType == typeof(bool) || property?.PropertyType == typeof(bool?)
                    ? new DataGridCheckBoxColumn()
                    : new DataGridTextColumn();
                made.Header = column.Header ?? column.FieldName;
                made.Binding = new Binding(column.FieldName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                made.IsReadOnly = property != null && property.GetSetMethod() == null;
                _view.Columns.Add(made);
                _madeColumns.Add(made);
            }
        }

        private void ApplySelection()
        {
            if (_syncing || _view == null) return;
            _syncing = true;
            var multiple = _view.SelectionMode != DataGridSelectionMode.Single;
            SelectionSync.Select(_view, _view.SelectedItems, SelectedItem == null ? null : new[] { SelectedItem }, multiple);
            SelectedItem = _view.SelectedItem;
            _syncing = false;
        }

        private void OnSelectedItemChanged()
        {
            if (_syncing || _view == null) return;
            _view.SelectedItem = SelectedItem;
        }

        private void OnViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != _view) return;
            e.Handled = true;
            if (_syncing) return;
            _syncing = true;
            SelectedItem = _view.SelectedItem;
            _syncing = false;
        }

        /// <summary>Tells of a change of the focused row.</summary>
        private void OnViewCurrentCellChanged(object sender, EventArgs e)
        {
            if (Equals(_currentItem, _view.CurrentItem)) return;
            _currentItem = _view.CurrentItem;
            RaiseEvent(new CurrentItemChangedEventArgs(CurrentItemChangedEvent, _currentItem));
        }
    }
}
