using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Security
{
    /// <summary>
    /// Asks for a PIN; the caller reads pinField.Text when ShowDialog returns true.
    /// </summary>
    public partial class PinEditor : Window
    {
        public PinEditor()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        /// <summary>
        /// Runs PinRule on the text and closes only when it passes.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            var binding = pinField.GetBindingExpression(TextBox.TextProperty);
            binding.UpdateSource();
            if (!binding.HasError)
            {
                DialogResult = true;
            }
        }
    }
}
