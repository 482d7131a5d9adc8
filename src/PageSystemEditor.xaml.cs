/*
 * A user control that adds the shared resource dictionary before loading its XAML and reports a
 * fixed help link key.
 */
using System.Windows.Controls;

namespace TALDEZA.TaldeTro
{
    public partial class PageSystemEditor : UserControl, IHelpItem
    {
        public PageSystemEditor()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        public string HelpLink
        {
            get { return "PA_Global_Settings"; }
        }
    }
}
