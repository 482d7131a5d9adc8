/*
 * A user control that adds the shared resource dictionary to its resources before loading its
 * XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace TALDEZA.TaldeTro
{
    public partial class ProgressSpinner : UserControl
    {
        public ProgressSpinner()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }
    }
}
