/*
 * Tests user accounts on the shared DesignSettings.Current, which each test resets first. The
 * first test writes a user into a PagingConfig element and reads it back, checking every field and
 * that the priority, tag and command come back as the design's existing objects. The second test
 * checks that initializing twice still leaves one guest account, and that this account can
 * administer the design.
 */
using System.Linq;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Tags;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class UserTests
    {
        [Fact]
        public void UsersRoundTripThroughPagingConfig()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var cmd = new Command { Name = "Page" };
            ds.Commands.Add(cmd);
            var night = new Tag("Night");
            ds.TagManager.Tags.Add(night);
            var priority = ds.PriorityManager.Priorities[1];
            // Initialize puts the guest account first, so after the round trip Ann is at index 1.
            ds.UserManager.Initialize();
            var ann = new User
            {
                Name = "Ann", Priority = priority, Permissions = UserPermissions.Commands | UserPermissions.Zones, Pin = "1234",
                IsStationOverridden = true, IsMediaFileAccessAllowed = false,
            };
            ann.Tags.Add(night);
            ann.AvailableCommands.Add(cmd);
            ann.AvailableTags.Add(night);
            ds.UserManager.Users.Add(ann);

            // ToXml writes the users inside a PagingConfig element, and FromXml reads that root
            // back into the same manager.
            ds.UserManager.FromXml(TestFiles.ReadRoot(TestFiles.WritePagingConfig(ds.UserManager.ToXml)));

            Assert.Equal(new bool?[] { true, false }, ds.UserManager.Users.Select(u => u.IsGuest));
            var user = ds.UserManager.Users[1];
            // The user is rebuilt from the XML, so the object differs while its Guid matches.
            Assert.NotSame(ann, user);
            Assert.Equal(("Ann", ann.Guid, "1234"), (user.Name, user.Guid, user.Pin));
            // The priority is looked up among the design's own priorities, not copied.
            Assert.Same(priority, user.Priority);
            Assert.Equal(UserPermissions.Commands | UserPermissions.Zones, user.Permissions);
            Assert.True(user.IsStationOverridden);
            Assert.False(user.IsMediaFileAccessAllowed);
            // Ann's object never set this flag, yet the user read back has it true.
            Assert.True(user.IsAdministrationInterfaceAllowed);
            Assert.Same(night, Assert.Single(user.Tags));
            Assert.Same(cmd, Assert.Single(user.AvailableCommands));
            Assert.Same(night, Assert.Single(user.AvailableTags));
        }

        [Fact]
        public void NewGuestKeepsTheDesignAdministrable()
        {
            var ds = DesignSettings.Current;
            ds.Reset();

            ds.UserManager.Initialize();
            // A second Initialize must not add another guest; the Single below depends on that.
            ds.UserManager.Initialize();

            var guest = Assert.Single(ds.UserManager.Users);
            Assert.Same(guest, ds.UserManager.GuestAccount);
            Assert.True(guest.IsAdministrationInterfaceAllowed);
            Assert.True(guest.IsUploadAndConnectAllowed);
            // The mask only tests the Users bit, whatever other permissions the guest has.
            Assert.Equal(UserPermissions.Users, guest.Permissions & UserPermissions.Users);
        }
    }
}
