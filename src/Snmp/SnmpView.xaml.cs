/*
 * Hosts the SNMP settings view, merging shared resources before its XAML loads and naming its help
 * topic.
 */
namespace TALDEZA.TaldeTro.Snmp
{
    using System.Windows.Controls;

    public partial class SnmpView : UserControl, IHelpItem
    {
        public string HelpLink
        {
            get { return "SNMP"; }
        }

        public SnmpView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }
    }
}
