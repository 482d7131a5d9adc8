/*
 * Code-behind for the zone editor view. The view binds to itself and lets the user remove tags
 * from zones, add remote zones to a group, and delete selected remote zones. Edits go straight
 * into DesignSettings.Current.Zones, and a finished rename marks the design modified only when the
 * value actually changed. Local zones are never removed by the delete command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TALDEZA.Common;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro.Zones
{
    /// <summary>
    /// Interaction logic for ZoneView.xaml
    /// </summary>
    public partial class ZoneView : UserControl, IHelpItem
    {
		public string HelpLink
		{
			get
			{
				return "PA_Zones";
			}

		}

        public ZoneView()
        {
            Focusable = true;
            this.Resources.MergedDictionaries.Add(TALDEZA.TaldeTro.SharedDictionaryManager.SharedDictionary);
          
            this.InitializeComponent();

            this.DataContext = this;
        }

		void DeleteTag_Click(object sender, RoutedEventArgs e)
		{
            //what tag are we on?
            Tag t = Util.GetDataContext<Tag>(e.OriginalSource);
            // The tag comes from the clicked element and the zone from the enclosing list item, so
            // nothing is removed unless the click started inside a zone's item.
            Zone z = Util.GetDataContext<Zone>(Util.GetParent<ListBoxItem>(sender));
            if (t != null && z != null) z.Tags.Remove(t);
            e.Handled = true;
		}

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus();
        }

        private void ZoneEditDone(object sender, EditableTextBlock.EditDoneEventArgs e)
        {
            if (e.ValueDidChange) DesignSettings.Current.IsDirty = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CollectionViewGroup group = Util.GetDataContext<CollectionViewGroup>(sender);
            if (group != null)
            {
                string name = UniqueName.Get("Remote Zone", DesignSettings.Current.Zones, "Name", " ");
                // The new zone takes the clicked group's name as its Group, so it appears under
                // that group.
                DesignSettings.Current.Zones.Add(new Zone() { Name = name, Group = group.Name as string, IsLocal = false });
            }
            e.Handled = true;
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled as soon as any selected zone is remote.
            foreach (Zone z in _List.SelectedItems.OfType<Zone>())
                if (!z.IsLocal)
                {
                    e.CanExecute = true;
                    return;
                }
            e.CanExecute = false;
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // ToList copies the selection first, because removing zones from the collection
            // changes SelectedItems during the loop.
            foreach (Zone z in _List.SelectedItems.OfType<Zone>().ToList())
                if (!z.IsLocal)
                    DesignSettings.Current.Zones.Remove(z);
            e.Handled = true;
        }
    }

}
