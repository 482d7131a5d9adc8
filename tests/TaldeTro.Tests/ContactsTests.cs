/*
 * Checks contact books. Books loaded from the test data are saved to a fresh design folder and
 * must read back with the same local and LDAP fields. An empty contacts.json must load as a
 * manager with no books, and renaming a book must raise a change for SortName. Each test first
 * resets the shared DesignSettings.Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Contacts;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class ContactsTests
    {
        [Fact]
        public async Task LocalAndLdapBooksReadBackAfterSave()
        {
            DesignSettings.Current.Reset();
            var dir = TestFiles.NewDesignFolder();
            // The books are loaded from the data folder and saved to a new folder, so the second
            // Load reads only what Save wrote. Any field that Save drops fails one of the asserts
            // below.
            var loaded = await Contacts.Manager.Load(AsyncFile.Local(Path.Combine(AppContext.BaseDirectory, "data", "contacts")));

            await loaded.Save(AsyncFile.Local(dir));
            var m = await Contacts.Manager.Load(AsyncFile.Local(dir));

            Assert.Equal(new[] { (BookType.Local, "Staff"), (BookType.LDAP, "Directory") }, m.Books.Select(b => (b.Type, b.Name)));
            var entry = Assert.Single(m.Books[0].Entries);
            Assert.Equal(("Front Desk", "1001"), (entry.Name, entry.Number));
            var ldap = m.Books[1];
            Assert.Equal(("ldap.example.com", "reader", "secret", "ou=people,dc=example,dc=com", true), (ldap.Server, ldap.User, ldap.Password, ldap.Dn, ldap.Sub));
            Assert.Equal(("(objectClass=person)", "cn", "telephoneNumber"), (ldap.Filter, ldap.DisplayAttribute, ldap.NumberAttribute));
        }

        [Fact]
        public async Task EmptyContactsFileLoadsAsEmptyManager()
        {
            DesignSettings.Current.Reset();
            var dir = TestFiles.NewDesignFolder();
            // The file exists but has no content, and Load must still return a manager whose book
            // list is empty.
            File.WriteAllText(Path.Combine(dir, "settings", "contacts.json"), "");

            var m = await Contacts.Manager.Load(AsyncFile.Local(dir));

            Assert.Empty(m.Books);
        }

        [Fact]
        public void RenamingBookAnnouncesSortName()
        {
            DesignSettings.Current.Reset();
            var book = new Book();
            var raised = new List<string>();
            book.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            book.Name = "Staff";

            Assert.Contains("SortName", raised);
        }
    }
}
