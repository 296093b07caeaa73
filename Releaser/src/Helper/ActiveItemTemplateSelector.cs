/*
 * Chooses a data template for each item by reading a boolean Active property through reflection
 * and looking up one of two resource keys from the item's container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Releaser.Helper
{
  public class ActiveItemTemplateSelector : DataTemplateSelector
  {
    #region Constants and Fields

    private const string Discriminator = "Active";
    private const string ActiveItem = "ActiveItem";
    private const string InactiveItem = "InactiveItem";

    #endregion Constants and Fields

    #region DataTemplateSelector Members

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
      if (item == null) return null;
      bool isActive;
      string templateKey;

      // Any item type works here, but if the Active property is missing or its value is not a
      // bool, the method returns null and no template is chosen.
      object? result = item.GetType().GetProperty(Discriminator)?.GetValue(item, null);
      if (result is bool) isActive = (bool)result;

      else return null;

      templateKey = isActive ? ActiveItem : InactiveItem;
      return (container as FrameworkElement)?.TryFindResource(templateKey) as DataTemplate;
    }

    #endregion DataTemplateSelector Members
  }
}
