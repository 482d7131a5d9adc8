/*
 * Modal edit window for UCIs. OK sets DialogResult to true, which makes ShowDialog return true so
 * the caller applies the edits.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.UCIs
{
    public partial class UciEditDialog : Window
    {
        public UciEditDialog()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }        

        public void OnOk(object sender, EventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the same help topic as UciView's HelpLink.
            MainControl.OpenHelp(this, "User Control Interfaces");
            e.Handled = true;
        }
    }
}
