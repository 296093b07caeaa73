// Stand-in for DevExpress WPF, which no package registry serves: only the members Releaser calls.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>Shows its Label to the left of its content.</summary>
    public class LayoutItem : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(object), typeof(LayoutItem));

        public LayoutItem()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var label = new FrameworkElementFactory(typeof(ContentPresenter));
            label.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(LabelProperty));
            label.SetValue(DockPanel.DockProperty, Dock.Left);
            label.SetValue(MarginProperty, new Thickness(0, 0, 6, 0));
            label.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            dock.AppendChild(label);
            dock.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(LayoutItem)) { VisualTree = dock };
        }

        public object Label
        {
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>The label as shown ("" when there is none).</summary>
        public object ActualLabel => Label ?? "";
    }
}
