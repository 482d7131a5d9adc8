/*
 * Page station list view. On the mouse event, the selected stations are wrapped into one edit
 * model and shown in the edit dialog. The edits are applied only when the dialog returns true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.Sources
{
    public partial class SourcesView : UserControl, IHelpItem
    {
        public string HelpLink
        {
            get { return "Page_Stations"; }
        }

        public SourcesView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        private void EditStation(object sender, MouseButtonEventArgs e)
        {
            // When Get returns null, no dialog opens.
            var vm = MultiEditHardware.Get(_List.SelectedItems.OfType<PageStation>());
            if (vm != null)
            {
                var editDialog = new PageStationEditDialog() { Owner = Window.GetWindow(this), DataContext = vm };
                if (editDialog.ShowDialog() == true)
                {
                    vm.Apply();
                }
            }
        }
    }
}
