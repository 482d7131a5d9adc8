/*
 * Code-behind for the softphone list. A mouse event opens the edit dialog on all selected phones,
 * applies the edits on OK and refreshes the affected rows. HelpLink gives the help topic.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TALDEZA.TaldeTro.Softphone
{
	public partial class SoftphoneView : IHelpItem
	{
		public SoftphoneView()
		{
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();

			DataContextChanged += (s, e) =>
			{
				// Clears the selection so that items from a previous data context are not left
				// selected.
				_List.SelectedItems.Clear();
			};
		}

        System.ComponentModel.IEditableCollectionView EditableCollectionView
        {
            get { return CollectionViewSource.GetDefaultView(_List.Items) as System.ComponentModel.IEditableCollectionView; }
        }

		void EditPhone(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var mep = new MultiEditSoftphone(_List.SelectedItems.OfType<Softphone>());

			var dlg = new SoftphoneEditDialog { DataContext = mep, Owner = Window.GetWindow(this) };
			var ret = dlg.ShowDialog();
			if (ret == true)
			{
				mep.Apply();
                // Each edited item that is still in the list goes through EditItem, followed by
                // one CommitEdit, so the view picks up the new values.
                System.ComponentModel.IEditableCollectionView ecv = EditableCollectionView;
                if (ecv != null)
                {
                    foreach (var item in mep.EditedItems)
                    {
                        if (_List.Items.Contains(item))
                        {
                            ecv.EditItem(item);
                        }
                    }
                    ecv.CommitEdit();
                }

            }
        }

		public string HelpLink
		{
			get { return "Softphones"; }
		}
	}
}
