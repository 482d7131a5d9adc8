using System;
using System.Windows.Controls;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Configuration;
using System.Windows;
using ActiproSoftware.Windows;

namespace TALDEZA.TaldeTro.Commands
{
    // Content Selector: Style Setter to set the correct DataTemplate based off of the "External Control Type" for External Controls
    public class ControlTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Picks the DataTemplate for an ExternalControl by its Type, looking the key up through
        /// the container so the shared dictionary merged into the view is searched.
        /// </summary>
        public override DataTemplate SelectTemplate(
            object item,
            DependencyObject container)
        {
            // Both casts may yield null; either one failing falls through to the null return,
            // which leaves WPF on its default template.
            FrameworkElement felement = container as FrameworkElement;
            ExternalControl ec = item as ExternalControl;
            if (felement != null && ec != null)
            {
                // A Type with no case here also returns null, so a new ExternalControlType needs
                // both a case and a matching resource key.
                switch (ec.Type)
                {
                    case ExternalControlType.Value:
                        // FindResource throws if the key is missing from every reachable
                        // dictionary; it does not return null.
                        return felement.FindResource("ValueTemplate") as DataTemplate;
                    case ExternalControlType.String:
                        return felement.FindResource("StringTemplate") as DataTemplate;
                    case ExternalControlType.Trigger:
                        return felement.FindResource("TriggerTemplate") as DataTemplate;
                    case ExternalControlType.Boolean:
                        return felement.FindResource("BooleanTemplate") as DataTemplate;
                    case ExternalControlType.Integer:
                        return felement.FindResource("IntegerTemplate") as DataTemplate;
                }
            }
            return null;
        }
    }

    public partial class PageMessageView : UserControl
    {
        public PageMessageView()
        {
            // Need to use the shared dictionary programmically due to the feature that does not allow merged dictionaries in XAML with user controls.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            // The shared dictionary is merged before InitializeComponent so that StaticResource
            // lookups in the XAML can resolve against it.
            InitializeComponent();
        }
    }

    public partial class PageRequestCommandView : UserControl
    {
        public PageRequestCommandView()
        {
            // Need to use the shared dictionary programmically due to the feature that does not allow merged dictionaries in XAML with user controls.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }
    }
}
