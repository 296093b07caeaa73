// Stand-in for DevExpress WPF, which no package registry serves: only the members Releaser calls.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    /// <summary>A button (Content, Command) that raises ItemClick when clicked, in a tool bar or a grid's row menu.</summary>
    public class BarButtonItem : Button
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            nameof(ItemClick), RoutingStrategy.Direct, typeof(ItemClickEventHandler), typeof(BarButtonItem));

        public event ItemClickEventHandler ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseItemClick();
        }

        internal void RaiseItemClick()
        {
            RaiseEvent(new ItemClickEventArgs(ItemClickEvent, this));
        }
    }

    /// <summary>Tool bar holding bar items.</summary>
    public class ToolBarControl : ToolBar
    {
    }
}
