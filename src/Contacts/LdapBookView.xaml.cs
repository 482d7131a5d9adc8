/*
 * Code-behind for the LDAP book editor, which copies the password between the bound Book and a
 * PasswordBox by hand, both when the DataContext changes and on each password edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Contacts
{
    /// <summary>
    /// Interaction logic for LdapBookView.xaml
    /// </summary>
    public partial class LdapBookView : UserControl
    {
        public LdapBookView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            this.InitializeComponent();

			DataContextChanged += new DependencyPropertyChangedEventHandler(LdapBookView_DataContextChanged);
        }

        /// <summary>
        /// Only LDAP books load their password into the box; other DataContexts leave it as it is.
        /// </summary>
        void LdapBookView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Book book = DataContext as Book;
            if (book != null && book.Type == BookType.LDAP)
            {
                _pass.Password = book.Password;
            }
        }

        /// <summary>
        /// Each keystroke writes the whole password back to the bound book.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as Book).Password = (sender as PasswordBox).Password;
        }
    }
}
