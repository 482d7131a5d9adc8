/*
 * Provides the modal editor for one or more users, plus the validation rules and converters its
 * XAML binds to. While loaded, the dialog publishes itself in the static OpenDialog. The name and
 * PIN rules read that field to compare input against UneditedUsers, the users outside the edit. OK
 * checks the combined edited values so that some user keeps administrator access and Load &
 * Connect, and only then returns true; the caller applies the values afterwards. The converters
 * turn bools into visibility, and single UserPermissions flags into bools and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using TALDEZA.TaldeTro.Sources;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Editors;
using System.Globalization;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Security
{
	public partial class UserEditDialog : Window
	{
		// Used for unique-ness validation
		public static UserEditDialog OpenDialog;

		public IEnumerable<User> UneditedUsers {
			get {
				MultiEditPrioritySource<User> mu = DataContext as MultiEditPrioritySource<User>;
				// For an add, the new user is not yet in Users, so every existing user is
				// returned. Without a multi-edit DataContext the list is empty and the uniqueness
				// checks pass.
				if (mu != null) { return DesignSettings.Current.UserManager.Users.Except(mu.EditedItems); }
				return new List<User>();
			}
		}

		public UserEditDialog() {
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
			// OpenDialog is set on Loaded and cleared on Unloaded; outside that span the rules
			// skip the uniqueness checks.
			Loaded += (s, e) => { OpenDialog = this; };
			ContentRendered += (s, e) => { txtName.Focus(); txtName.SelectAll(); };
			Unloaded += (s, e) => { OpenDialog = null; };
		}

		public string UserEditTitle {
			get { return String.Format("Edit {0}", MainControl.ADMINISTRATOR_USER_EDITOR_NAME); }
		}

		private void OnOk(object sender, RoutedEventArgs e) {
            MultiEditPrioritySource<User> mu = DataContext as MultiEditPrioritySource<User>;
            // A mixed (null) IsAdministrationInterfaceAllowed does not trigger this check, but a
            // null Permissions does, since null & Users is null and differs from Users.
            if (mu.Value.IsAdministrationInterfaceAllowed == false || (mu.Value.Permissions & UserPermissions.Users) != UserPermissions.Users) {
                // Passing needs some user outside this edit who has both the flag true and the
                // Users permission; otherwise the dialog stays open.
                if (!UneditedUsers.Any(u => u.IsAdministrationInterfaceAllowed == true && (u.Permissions & UserPermissions.Users) == UserPermissions.Users)) {
                    MessageBox.Show(String.Format("At least one {0} must have Administrator Guest access.", MainControl.ADMINISTRATOR_USER_EDITOR_NAME), String.Format("Edit {0}", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // Only an explicit false triggers this check.
            if (mu.Value.IsUploadAndConnectAllowed == false) {
                if (!UneditedUsers.Any(u => u.IsUploadAndConnectAllowed == true)) {
                    MessageBox.Show(String.Format("At least one {0} must have Load & Connect access.", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
                        String.Format("Edit {0}", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // DialogResult true is what makes ShowDialog return true to SecurityView, which then
            // calls Apply.
            DialogResult = true;
			Close();
		}

		private void HelpExecuted(object sender, ExecutedRoutedEventArgs e) {
			MainControl.OpenHelp(this, "Users");
			e.Handled = true;
		}

        private void EditPin_Click(object sender, RoutedEventArgs e) {

            // The PIN editor shares this DataContext; the typed text is written to the combined
            // value only if that editor returns true.
            PinEditor editor = new PinEditor() { DataContext = DataContext, Owner = this };
            if (editor.ShowDialog() == true) {
                MultiEditPrioritySource<User> mu = DataContext as MultiEditPrioritySource<User>;
                if (mu != null) {
                    mu.Value.Pin = editor.pinField.Text;
                }
            }
        }

        private void AddTag_Click(object sender, RoutedEventArgs e) {
            // Whitespace-only input is ignored; the DataContext must be a ValidatingMultiUser.
            string name = _NewTag.Text.Trim();
            if (name.Length > 0) {
                (DataContext as SecurityView.ValidatingMultiUser).AddTag(name);
                _NewTag.Clear();
            }
        }
    }

    public class UserNameRule : ValidationRule
	{
		/// <summary>
		/// Compares case-insensitively after trimming, so " Admin" equals "admin"; two nulls are
		/// equal, and one null against a string is not.
		/// </summary>
		private bool IsEqual(string a, string b) {
			if (a != null && b != null) {
				return String.Compare(a.Trim(), b.Trim(), true) == 0;
			}
			return a == b;
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
			string s = value as string;
			// A null value passes and empty or whitespace fails; a name matching an unedited user
			// fails only while a dialog is open.
			if (s == null) { return new ValidationResult(true, null); }
			else if (string.IsNullOrEmpty(s)) { return new ValidationResult(false, String.Format("{0} name cannot be empty", MainControl.ADMINISTRATOR_USER_EDITOR_NAME)); }
			else if (s.Trim().Length == 0) { return new ValidationResult(false, String.Format("{0} name cannot be empty", MainControl.ADMINISTRATOR_USER_EDITOR_NAME)); }
			else if (UserEditDialog.OpenDialog != null && UserEditDialog.OpenDialog.UneditedUsers.Any(u => IsEqual(value as string, u.Name))) {
				return new ValidationResult(false, String.Format("{0} name must be unique", MainControl.ADMINISTRATOR_USER_EDITOR_NAME));
			}
			return new ValidationResult(true, null);
		}
	}

	public class PinRule : ValidationRule
	{
		private bool IsEqual(string a, string b) {
			if (a != null && b != null) {
				return String.Compare(a.Trim(), b.Trim(), true) == 0;
			}
			return a == b;
		}

		/// <summary>
		/// Same checks as the name rule, including case-insensitive matching ("abc" equals "ABC"),
		/// plus rejection of any PIN while the edit covers more than one user.
		/// </summary>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
			string s = value as string;
			if (s == null) { return new ValidationResult(true, null); }
			else if (string.IsNullOrEmpty(s)) { return new ValidationResult(false, "PIN cannot be empty"); }
			else if (s.Trim().Length == 0) { return new ValidationResult(false, "PIN cannot be empty"); }
			// Several users edited at once would all get this PIN.
			else if (UserEditDialog.OpenDialog != null && (UserEditDialog.OpenDialog.UneditedUsers.Any
				(u => IsEqual(value as string, u.Pin)) || (UserEditDialog.OpenDialog.DataContext as MultiEditPrioritySource<User>)?.IsMulti == true)) {
				return new ValidationResult(false, "PIN must be unique");
			}
			return new ValidationResult(true, null);
		}
	}

	public class MultiBoolVisibilityConverter : IMultiValueConverter
	{
		private bool GetBool(object o) {
			// Only a bool, or a bool? equal to true, counts; null, unset or other types count as
			// false.
			if (o is bool) { return (bool)(o); }
			else if (o is bool?) {
				bool? b = (bool?)(o);
				return b == true;
			}
			return false;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			bool result = false;
			// Logical OR: Visible as soon as any value is true, Collapsed when none is true or the
			// array is empty.
			foreach (object val in values) { result |= GetBool(val); }
			return result ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			// The conversion is one-way only.
			throw new NotSupportedException();
		}
	}

	public class PermissionFlagsValueConverter : IValueConverter
	{
		/// <summary>
		/// Holds the flags last passed to Convert; ConvertBack works from this cache.
		/// </summary>
		UserPermissions targetvalue = new UserPermissions();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value != null) {
				var val = (UserPermissions)parameter;
				targetvalue = (UserPermissions)value;
				// True when any bit of the parameter is set; for example, value Users|X with
				// parameter Users gives true. A null value returns null and leaves the cache
				// unchanged.
				return (val & targetvalue) == UserPermissions.None ? false : true;
			}
			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// Ignores the incoming value and XORs the parameter into the cached flags, flipping
			// that flag, so Users|X with parameter Users returns X. It relies on Convert having
			// cached this binding's value beforehand.
			targetvalue = targetvalue ^ (((UserPermissions)parameter));
			return targetvalue;
		}
	}
}
