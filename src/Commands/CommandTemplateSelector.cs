/*
 * Chooses the XAML data template for a multi-edit command by its runtime type, looking the
 * template up by key in the resources reachable from the container.
 */
using System.Windows.Controls;
using System.Windows;

namespace TALDEZA.TaldeTro.Commands
{
    public class CommandTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                // Checks run in order and the first matching type wins, so a type that derives
                // from another listed type must be tested before it.
                if(item is MultiEditPagingMessage)
                    return element.FindResource("PagingMessageTemplate") as DataTemplate;
                else if(item is MultiEditPagingRequest)
                    return element.FindResource("PagingRequestTemplate") as DataTemplate;
                else if(item is MultiEditSnapshot)
                    return element.FindResource("SnapshotTemplate") as DataTemplate;
                else if(item is MultiEditControl)
                    return element.FindResource("ControlTemplate") as DataTemplate;
                else if(item is MultiEditPagingBgmRoute)
                    return element.FindResource("BgmRouteTemplate") as DataTemplate;
                else if(item is MultiEditPagingAuxRoute)
                    return element.FindResource("AuxRouteTemplate") as DataTemplate;
            }
            // Reached when the container is not a FrameworkElement or the item matches none of the
            // listed types.
            return base.SelectTemplate(item, container);
        }
    }
}
