/*
 * A combo box offering Yes and No that binds to a bool, because SelectedValuePath is set to each
 * item's Key.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Interaction logic for YesNoComboBox.xaml
    /// </summary>
    public partial class YesNoComboBox : ComboBox
    {
        public YesNoComboBox()
        {
            this.Resources.MergedDictionaries.Add(TALDEZA.TaldeTro.SharedDictionaryManager.SharedDictionary);
     
            this.InitializeComponent();
            // Adopts the ComboBox style from the shared dictionary, which can only be found
            // because that dictionary was merged first.
            this.Style = this.FindResource(typeof(ComboBox)) as Style;
            OverridesDefaultStyle = false;
            SelectedValuePath = "Key";
            Items.Add(new KeyValuePair<bool,string>(true, "Yes"));
            Items.Add(new KeyValuePair<bool,string>(false, "No"));
        }
    }
}
