using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Editors;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.Commands
{
    /// <summary>
    /// Interaction logic for CommandEditView.xaml
    /// </summary>
    public partial class CommandEditView : UserControl
    {
        public CommandEditView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            this.InitializeComponent();
            // Only paging commands have outputs.
            DataContextChanged += (s, e) => _Outputs.Visibility = DataContext is IMultiEditCommand ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing when the DataContext is not an IMultiEdit.
        /// </summary>
        public void Apply()
        {
            IMultiEdit editDesignSettings = this.DataContext as IMultiEdit;
            if (editDesignSettings != null)
            {
                editDesignSettings.Apply();
            }
        }
	}
}
