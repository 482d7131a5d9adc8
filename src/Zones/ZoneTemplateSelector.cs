using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Zones
{
    public class ZoneTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LocalTemplate { get; set; }
        public DataTemplate RemoteTemplate { get; set; }

        /// <summary>
        /// The header follows the group's first zone: remote gives RemoteTemplate and local gives
        /// LocalTemplate. Empty groups and non-ContentPresenter containers fall back to the
        /// default.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter cp = container as ContentPresenter;
            if (cp != null)
            {
                // we can check the content here; in the case of ListBoxes and ListViews, the content is the
                // data bound object
                var cvg = cp.Content as CollectionViewGroup;
                if (cvg.Items.Count > 0)
                {
                    if (!(cvg.Items[0] as Zone).IsLocal) return RemoteTemplate;
                    else return LocalTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
