/*
 * Code-behind for the contacts page, bound to a contacts Manager. Its Add button opens a menu
 * offering a new local or LDAP book, each given a unique name based on a fixed prefix, and delete
 * removes the selected book. The delete command is enabled only while a book is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TALDEZA.QSys.Discovery;

namespace TALDEZA.TaldeTro.Contacts
{
    /// <summary>
    /// Interaction logic for ContactsView.xaml
    /// </summary>
    public partial class ContactsView : UserControl, IHelpItem
    {
        /// <summary>
        /// Key used by the help system for this page.
        /// </summary>
        public string HelpLink
        {
            get { return "Contacts"; }
        }

        static void OnCommMethodChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The change callback is registered but does nothing.
        /// </summary>
        public static DependencyProperty CommMethodProperty = DependencyProperty.Register("CommMethod", typeof(CommunicationMethod), typeof(ContactsView),
            new PropertyMetadata(new PropertyChangedCallback(OnCommMethodChanged)));


        public CommunicationMethod CommMethod
        {
            // Yields null when the stored value is not a CommunicationMethod.
            get { return GetValue(CommMethodProperty) as CommunicationMethod; }
            set { SetValue(CommMethodProperty, value); }
        }

        private Manager Manager
        {
            // Null when the DataContext is not a Manager.
            get { return DataContext as Manager; }
        }

        public ContactsView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            this.InitializeComponent();
        }

        void CanDelete(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Leaves CanExecute unchanged while the list control does not exist yet.
            if (_List != null)
                e.CanExecute = _List.SelectedItem != null;
        }

        void DeleteExecuted(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_List != null)
                Manager.Books.Remove(_List.SelectedItem as Book);
        }

        /// <summary>
        /// Builds a fresh context menu on each click and opens it below the button that raised the
        /// event.
        /// </summary>
        private void Add(object sender, System.Windows.RoutedEventArgs e)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem local = new MenuItem() { Header = "Add new local contact list" };
            local.Click += (s,a)=>
            {
                // Get is given the existing books and their Name property, so the new name does
                // not collide with a current one.
                Manager.Books.Add(new Book() { Type = BookType.Local, Name = Common.UniqueName.Get<Book>("Local Book", Manager.Books, "Name", " ") });
                e.Handled = true;
            };
			menu.Items.Add(local);
			MenuItem ldap = new MenuItem() { Header = "Add LDAP contact list" };
            ldap.Click += (s, a) =>
            {
                Manager.Books.Add(new Book() { Type = BookType.LDAP, Name = Common.UniqueName.Get<Book>("LDAP Book", Manager.Books, "Name", " ") });
                e.Handled = true;
            };
			menu.Items.Add(ldap);
			menu.PlacementTarget = sender as FrameworkElement;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.IsOpen = true;
            // Marks the click handled so the event does not bubble further.
            e.Handled = true;
        }
	}
}
