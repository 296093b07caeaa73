using System.Windows;
using System.Windows.Controls;

namespace Releaser.Helper
{
    public class ActiveItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Walks the base types so that subclasses match by class name. FindResource throws if a
        /// key is missing. Unmatched items fall back to the default selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var type = item?.GetType();

            while (type != null)
            {
                if(type.Name == "MainWindow")
                    return (DataTemplate)((FrameworkElement)container).FindResource("MainWindowView");


                // The type check and the name check together match only when the walk reaches that
                // exact class name.
                if (item is ProfileViewmodel && type.Name == "ProfileViewmodel")
                    return (DataTemplate)((FrameworkElement)container).FindResource("ConnectionStringView");
                
                if (item is SettingsViewmodel && type.Name == "SettingsViewmodel")
                    return (DataTemplate)((FrameworkElement)container).FindResource("SettingsView");

                if (item is SystemSettingsViewmodel && type.Name == "SystemSettingsViewmodel")
                    return (DataTemplate)((FrameworkElement)container).FindResource("SystemSettingsView");

                type = type.BaseType;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
