/*
 * Code-behind for the softphone edit dialog, which is bound to a MultiEditSoftphone. The password
 * is copied by hand between Value and the PasswordBox. Save closes the dialog with DialogResult
 * true only while Value reports no error.
 */
using System.Windows;
using System.Windows.Input;

namespace TALDEZA.TaldeTro.Softphone
{
	public partial class SoftphoneEditDialog
	{
		public static RoutedUICommand Save = new RoutedUICommand("Save", "Save", typeof (SoftphoneEditDialog));

		public SoftphoneEditDialog()
		{
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
			DataContextChanged += new DependencyPropertyChangedEventHandler(SoftphoneEditDialog_DataContextChanged);
		}

		/// <summary>
		/// PasswordBox.Password is not a dependency property and cannot be bound, so it is seeded
		/// here when the data context arrives.
		/// </summary>
		private void SoftphoneEditDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			MultiEditSoftphone softphone = DataContext as MultiEditSoftphone;
			if(softphone != null)
			{
				_pass.Password = softphone.Value.Password;
			}
		}

		private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			MainControl.OpenHelp(this, "Softphones");
			e.Handled = true;
		}

		void OnSave(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = true;
			Close();
			e.Handled = true;
		}

		void CanSave(object sender, CanExecuteRoutedEventArgs e)
		{
			var vm = Util.GetDataContext<MultiEditSoftphone>(this);
			if(vm != null)
			{
				// If the data context is not a MultiEditSoftphone, CanExecute stays false.
				e.CanExecute = string.IsNullOrEmpty(vm.Value.Error);
			}
			e.Handled = true;
		}

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			(DataContext as MultiEditSoftphone).Value.Password = (sender as System.Windows.Controls.PasswordBox).Password;
		}
	}
}
