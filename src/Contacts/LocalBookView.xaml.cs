/*
 * Code-behind for the local contact list editor, which only loads the shared resources and its
 * markup.
 */
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Contacts
{
    /// <summary>
    /// Interaction logic for LocalBookView.xaml
    /// </summary>
    public partial class LocalBookView : UserControl
    {
        public LocalBookView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            this.InitializeComponent();
        }
    }
}
