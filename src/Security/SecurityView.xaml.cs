/*
 * Lists the design's users and adds, edits and deletes them. Each add or edit opens a modal
 * UserEditDialog whose DataContext is a ValidatingMultiUser wrapping the users concerned. The
 * dialog changes only that wrapper. Only after the dialog returns true does Apply push the shared
 * values and tag choices onto the real User objects, and for an add only then does the new user go
 * into the UserManager. A delete that would leave no remaining user with administrator access or
 * Load & Connect first offers those rights to the guest account. A custom comparer keeps the guest
 * account ahead of other users in the sorted list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Tags;
using ActiproSoftware.Windows.Controls.Editors;
using System.Windows.Markup;

namespace TALDEZA.TaldeTro.Security
{
	public partial class SecurityView : UserControl, IHelpItem
	{
		public string HelpLink { get { return "Users"; } }

		/// <summary>
		/// Shared resources are merged before InitializeComponent so the XAML can resolve them; the
		/// control then binds to itself.
		/// </summary>
		public SecurityView() {
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
			DataContext = this;
		}

		/// <summary>
		/// Null when the default view of the list's items does not support editing; EditUser then
		/// skips the refresh step.
		/// </summary>
		IEditableCollectionView EditableCollectionView {
			get { return CollectionViewSource.GetDefaultView(_List.Items) as IEditableCollectionView; }
		}

		private void SecurityView_Loaded(object sender, RoutedEventArgs e) {
			// If the default view of ItemsSource is not a ListCollectionView, no custom sort is
			// applied.
			ListCollectionView lcv = CollectionViewSource.GetDefaultView(_List.ItemsSource) as ListCollectionView;
			if (lcv != null) { lcv.CustomSort = new UserSorter(); }
		}

		private void AddUser(object sender, RoutedEventArgs e) {
			// IsAdded is set true only after OK. Until then the user is not in Users, so the
			// dialog's UneditedUsers counts every existing user for the uniqueness checks, and
			// cancelling simply drops the new object.
			var newUser = DesignSettings.Current.UserManager.CreateNew();
			newUser.IsAdded = false;
			var vmu = new ValidatingMultiUser(new System.Collections.Generic.List<User>() { newUser } );
			var dlg = new UserEditDialog() { DataContext = vmu, Owner = Window.GetWindow(this) };
			if (dlg.ShowDialog() == true) {
				vmu.Apply();
				newUser.IsAdded = true;
				DesignSettings.Current.UserManager.Users.Add(newUser);
			}
		}


		private void EditUser(object sender, MouseButtonEventArgs e) {
			// All selected User rows are edited together; the dialog's values reach them only
			// through Apply after OK.
			var vmu = new ValidatingMultiUser(_List.SelectedItems.OfType<User>());
			var dlg = new UserEditDialog() { DataContext = vmu, Owner = Window.GetWindow(this) };

			if (dlg.ShowDialog() == true) {
				vmu.Apply();
				// Each edited user still in the list goes through EditItem and then CommitEdit,
				// which lets the view place those rows again under its sort, for example after a
				// name change.
				IEditableCollectionView icv = EditableCollectionView;
				if (icv != null) {
					foreach (User user in vmu.EditedItems) {
						if (_List.Items.Contains(user)) { icv.EditItem(user); }
					}
					icv.CommitEdit();
				}
			}
		}

		private void CollectionViewSource_Filter(object sender, FilterEventArgs e) {
		}

		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
			// Enables the delete command only while a row is selected.
			e.CanExecute = _List.SelectedValue != null;
		}

		private void DeleteTag_Click(object sender, RoutedEventArgs e) {
			// The tag comes from the clicked element and its owner from the element that handled
			// the click; nothing is removed unless both are found, and Handled stops the click
			// from bubbling further.
			Tag tag = Util.GetDataContext<Tag>(e.OriginalSource);
			ITagable t = Util.GetDataContext<ITagable>(sender);
			if (tag != null && t != null) {
				t.Tags.Remove(tag);
			}
			e.Handled = true;
		}

		class UserSorter : IComparer 
		{
			/// <summary>
			/// Whenever x is a guest the result is -1, otherwise whenever y is a guest it is 1, so
			/// the guest comes first. Only two non-guest users are compared by name, through
			/// Util.StrCmpLogicalW. Objects that are not both User compare equal.
			/// </summary>
			public int Compare(object x, object y) {
				if (x == y) { return 0; }
				User a = x as User;
				User b = y as User;
				if (a != null && b != null) {
					if (a.IsGuest == true) { return -1; }
					if (b.IsGuest == true) { return 1; }
					return Util.StrCmpLogicalW(a.Name, b.Name);
				}
				return 0;
			}
		}

		internal class ValidatingMultiUser : MultiEditPrioritySource<User>
		{
			/// <summary>
			/// Every User is a PriorityCommandSource, so OfType hands all of them to the base,
			/// which supplies EditedItems and the Apply overridden below.
			/// </summary>
			public ValidatingMultiUser(IEnumerable<User> users)
				: base(users.OfType<PriorityCommandSource>()) {
				}

			public bool IsPagingVisible {
				// Paging options show only when the design uses paging and the guest is not among
				// the edited users.
				get { return DesignSettings.Current.HasPaging && !IsGuestSelected; }
			}

			private bool IsGuestSelected {
				// True when at least one edited user has IsGuest exactly true; a null counts as
				// not guest.
				get { return EditedItems.Count(u => u.IsGuest == true) > 0; }
			}

			/// <summary>
			/// Reads the named bool? property from the guest account by name, so the string must
			/// match a User property. A control is hidden only when a guest account exists, the
			/// guest is not being edited, and the guest already has that right set to true. For
			/// example, a guest with IsMediaFileAccessAllowed true plus two ordinary users in the
			/// edit gives IsMediaFileAccessVisible false.
			/// </summary>
			private bool IsControlVisibile(string propertyName) {
				if (DesignSettings.Current.UserManager.GuestAccount != null) {
					return IsGuestSelected || PropertyUtil.Get<bool?>(DesignSettings.Current.UserManager.GuestAccount, propertyName) != true;
				}
				return true;
			}

			public bool IsExternalControlVisible {
				get { return IsControlVisibile("IsExternalControlAllowed"); }
			}
			public bool IsAdministrationInterfaceVisible {
				get { return IsControlVisibile("IsAdministrationInterfaceAllowed"); }
			}
			public bool IsUploadAndConnectVisible {
				get { return IsControlVisibile("IsUploadAndConnectAllowed"); }
			}
			public bool IsMediaFileAccessVisible {
				get { return IsControlVisibile("IsMediaFileAccessAllowed"); }
			}

			public bool IsAdministrationInterfaceHidden {
				get { return !IsAdministrationInterfaceVisible; }
			}

			private ObservableCollection<OutputSpec<Tag>> _TagSpecs;
			/// <summary>
			/// One choice per design tag: selected when every edited user has it, clear when none
			/// has, mixed (null) otherwise.
			/// </summary>
			public ObservableCollection<OutputSpec<Tag>> TagSpecs {
				// Built once on first read and then cached, so tags added to the design later do
				// not appear. Tags are ordered by name and each is counted against all edited
				// users; for example, 2 of 3 users holding a tag passes count 2 and total 3.
				get {
					if (_TagSpecs == null) {
						_TagSpecs = new ObservableCollection<OutputSpec<Tag>>();
						foreach (Tag tag in DesignSettings.Current.TagManager.Tags.OrderBy(t => t.Name)) {
							int count = EditedItems.Count(u => u.Tags.Contains(tag));
							_TagSpecs.Add(new OutputSpec<Tag>() { Value = tag, IsSelected = UserSpecManager.Selection(count, EditedItems.Count()) });
						}
					}
					return _TagSpecs;
				}
			}

			/// <summary>
			/// Selects the tag of that name for every edited user; a name the design lacks makes a
			/// new tag, added to the design by Apply.
			/// </summary>
			public void AddTag(string name) {
				// Matching is by exact, case-sensitive name; reading TagSpecs here also builds the
				// list if it is not yet built.
				OutputSpec<Tag> spec = TagSpecs.FirstOrDefault(s => s.Value.Name == name);
				if (spec == null) {
					spec = new OutputSpec<Tag>() { Value = new Tag(name) };
					TagSpecs.Add(spec);
				}
				spec.IsSelected = true;
			}

			public override void Apply() {
				// Base values are applied first, then tags.
				base.Apply();
				// Null when TagSpecs was never read; the users' tags then stay as they were.
				if (_TagSpecs != null) {
					foreach (OutputSpec<Tag> spec in _TagSpecs) {
						// A newly typed tag joins the design only if it is still selected at OK;
						// one that was deselected again is dropped.
						if (spec.IsSelected == true && !DesignSettings.Current.TagManager.Tags.Contains(spec.Value)) {
							DesignSettings.Current.TagManager.Tags.Add(spec.Value);
						}
						// Each spec is applied to every edited user's tag list; any change this
						// makes fires that user's CollectionChanged and marks the design dirty.
						foreach (User user in EditedItems) { spec.Apply(user.Tags); }
					}
				}
			}
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			e.Handled = true;
			// The guest account is taken out of the selection; if only the guest was selected,
			// nothing happens.
			User[] selectedUsers = _List.SelectedItems.OfType<User>().Except(new List<User>() { DesignSettings.Current.UserManager.GuestAccount }).ToArray();
			if (selectedUsers.Count() == 0) { return; }
			// Except is deferred, so this set, which includes the guest, is read again by each
			// check below and sees any right the first prompt granted the guest.
			IEnumerable<User> nonSelectedUsers = DesignSettings.Current.UserManager.Users.Except(selectedUsers);

			// A user counts only with IsAdministrationInterfaceAllowed exactly true and the Users
			// flag set; a null Permissions makes the & result null, which never equals Users.
			if (!nonSelectedUsers.Any(u => u.IsAdministrationInterfaceAllowed == true &&
					 (u.Permissions & UserPermissions.Users) == UserPermissions.Users)) {
				// Declining a prompt ends the delete before any user is removed; accepting grants
				// the guest the missing right instead.
				if (MessageBox.Show(GetMessage("Administrator guest access", selectedUsers.Count()),
					String.Format("Delete {0}?", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
					MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) {
					return;
				} else {
					DesignSettings.Current.UserManager.GuestAccount.IsAdministrationInterfaceAllowed = true;
					DesignSettings.Current.UserManager.GuestAccount.Permissions =
						DesignSettings.Current.UserManager.GuestAccount.Permissions | UserPermissions.Users;
				}
			}

			if (!nonSelectedUsers.Any(u => u.IsUploadAndConnectAllowed == true)) {
				if (MessageBox.Show(GetMessage("Load & Connect", selectedUsers.Count()),
						String.Format("Delete {0}?", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
						 MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) {
					return;
				} else {
					DesignSettings.Current.UserManager.GuestAccount.IsUploadAndConnectAllowed = true;
				}
			}
			foreach (User user in selectedUsers) {
				if (user.IsGuest == false) {
					DesignSettings.Current.UserManager.Users.Remove(user);
				}
			}
		}

		/// <summary>
		/// {0} is the access name and {1} the phrase for the count. Count 2 gives "these " plus the
		/// editor name plus "s"; count 1 gives "this " plus the name.
		/// </summary>
		private string GetMessage(string access, int count) {
			return String.Format("Deleting would result in no {1} having {0}, \r\ntherefore Guest will be given {0}.\r\n\r\nProceed?",
				access,
				count > 1 ? string.Format("these {0}s", MainControl.ADMINISTRATOR_USER_EDITOR_NAME) : string.Format("this {0}", MainControl.ADMINISTRATOR_USER_EDITOR_NAME),
				MainControl.ADMINISTRATOR_USER_EDITOR_NAME);
		}
	}

	public class User : PriorityCommandSource, ITagable
	{
		private string _Name;

		/// <summary>
		/// With these defaults a new user has all permissions and every access switch on, is not a
		/// guest and has IsAdded true.
		/// </summary>
		private UserPermissions? _Permissions = UserPermissions.All;

		private bool? _IsStationOverridden = false;

		private bool? _IsUploadAndConnectAllowed = true;

		private bool? _IsAdministrationInterfaceAllowed = true;

		private bool? _IsExternalControlAllowed = true;

		private bool? _IsMediaFileAccessAllowed = true;

		private string _Pin;

		private bool? _IsGuest = false;

		private bool? _IsAdded = true;

		private ObservableCollection<Tag> _Tags = new ObservableCollection<Tag>();
		public User()
			: base() {
			// Any add or remove in this user's tag list marks the current design dirty.
			_Tags.CollectionChanged += (s, e) => { DesignSettings.Current.IsDirty = true; };
		}

		public string Name {
			get { return _Name; }
			set {
				// Setters raise PropertyChanged only on a real change, so writing the same value
				// again wakes no listener.
				if (_Name != value) {
					_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public UserPermissions? Permissions {
			get { return _Permissions; }
			set {
				if (_Permissions != value) {
					_Permissions = value;
					OnPropertyChanged("Permissions");
				}
			}
		}

		public string Pin {
			get { return _Pin; }
			set {
				if (_Pin != value) {
					_Pin = value;
					OnPropertyChanged("Pin");
				}
			}
		}

		public bool? IsStationOverridden {
			get { return _IsStationOverridden; }
			set {
				if (_IsStationOverridden != value) {
					_IsStationOverridden = value;
					OnPropertyChanged("IsStationOverridden");
				}
			}
		}

		public bool? IsUploadAndConnectAllowed {
			get { return _IsUploadAndConnectAllowed; }
			set {
				if (_IsUploadAndConnectAllowed != value) {
					_IsUploadAndConnectAllowed = value;
					OnPropertyChanged("IsUploadAndConnectAllowed");
				}
			}
		}

		public bool? IsAdministrationInterfaceAllowed {
			get { return _IsAdministrationInterfaceAllowed; }
			set {
				if (_IsAdministrationInterfaceAllowed != value) {
					_IsAdministrationInterfaceAllowed = value;
					OnPropertyChanged("IsAdministrationInterfaceAllowed");
				}
			}
		}

		public bool? IsExternalControlAllowed {
			get { return _IsExternalControlAllowed; }
			set {
				if (_IsExternalControlAllowed != value) {
					_IsExternalControlAllowed = value;
					OnPropertyChanged("IsExternalControlAllowed");
				}
			}
		}

		public bool? IsMediaFileAccessAllowed {
			get { return _IsMediaFileAccessAllowed; }
			set {
				if (_IsMediaFileAccessAllowed != value) {
					_IsMediaFileAccessAllowed = value;
					OnPropertyChanged("IsMediaFileAccessAllowed");
				}
			}
		}

		public bool? IsGuest {
			get { return _IsGuest; }
			// IsGuest and IsAdded raise no change notification, so bindings do not see later
			// changes to them.
			set { _IsGuest = value; }
		}

		public bool? IsAdded {
			get { return _IsAdded; }
			set { _IsAdded = value; }
		}

		public ObservableCollection<Tag> Tags {
			get { return _Tags; }
		}
	}
}
