using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;

namespace TALDEZA.TaldeTro.Security
{
    /// <summary>
    /// The design's users, the guest among them, saved as &lt;Users&gt; in the paging config.
    /// </summary>
    public class UserManager
    {
        ObservableCollection<User> _Users = new ObservableCollection<User>();

        public ObservableCollection<User> Users
        {
            get { return _Users; }
        }

        /// <summary>
        /// The user that stands for anyone not logged on; null until Initialize or a load adds it.
        /// </summary>
        public User GuestAccount
        {
            get { return _Users.FirstOrDefault(u => u.IsGuest == true); }
        }

        /// <summary>
        /// Adds the guest when the design has none. A new guest has a new user's full access, so
        /// a design with no other user keeps an administrator and a Load &amp; Connect user.
        /// </summary>
        public void Initialize()
        {
            if (GuestAccount == null)
            {
                var guest = new User()
                {
                    Name = "Guest",
                    IsGuest = true,
                    Priority = DesignSettings.Current.PriorityManager.DefaultPriority,
                };
                _Users.Insert(0, guest);
            }
        }

        public void Reset()
        {
            _Users.Clear();
        }

        /// <summary>
        /// A user with a name no other user has and the default priority; it is not added.
        /// </summary>
        public User CreateNew()
        {
            return new User()
            {
                Name = Common.UniqueName.Get("User", _Users, "Name", " "),
                Priority = DesignSettings.Current.PriorityManager.DefaultPriority,
            };
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Users");
            foreach (var user in _Users)
            {
                writer.WriteStartElement("User");
                writer.WriteAttributeString("Name", user.Name);
                writer.WriteAttributeString("Guid", user.Guid);
                if (user.Priority != null)
                {
                    writer.WriteAttributeString("Priority", user.Priority.Guid);
                }
                writer.SetAttribute("Permissions", (int?)user.Permissions);
                writer.SetAttribute("Pin", user.Pin);
                writer.SetAttribute("IsStationOverridden", user.IsStationOverridden);
                writer.SetAttribute("IsUploadAndConnectAllowed", user.IsUploadAndConnectAllowed);
                writer.SetAttribute("IsAdministrationInterfaceAllowed", user.IsAdministrationInterfaceAllowed);
                writer.SetAttribute("IsExternalControlAllowed", user.IsExternalControlAllowed);
                writer.SetAttribute("IsMediaFileAccessAllowed", user.IsMediaFileAccessAllowed);
                writer.SetAttribute("IsGuest", user.IsGuest);
                Extract.DumpTags(writer, user);
                Extract.ExtractAvailableCommands(writer, user);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the users with those of the file. Priorities, tags and commands are looked up
        /// in the design, so they must be loaded first.
        /// </summary>
        public void FromXml(XmlElement root)
        {
            var settings = DesignSettings.Current;
            var priorities = settings.PriorityManager.PriorityDict;
            var tags = settings.TagManager.TagDict;
            var commands = settings.Commands.ToDictionary(c => c.Guid);

            _Users.Clear();
            foreach (XmlElement el in root.SelectNodes("Users/User").OfType<XmlElement>())
            {
                var user = new User()
                {
                    Name = el.GetAttribute("Name"),
                    Guid = el.GetAttribute("Guid"),
                    Priority = Parser.GetPriority(el, priorities),
                    Permissions = (UserPermissions)el.GetAttributeInt("Permissions"),
                    Pin = el.HasAttribute("Pin") ? el.GetAttribute("Pin") : null,
                    IsStationOverridden = el.GetAttributeBool("IsStationOverridden"),
                    IsUploadAndConnectAllowed = el.GetAttributeBool("IsUploadAndConnectAllowed"),
                    IsAdministrationInterfaceAllowed = el.GetAttributeBool("IsAdministrationInterfaceAllowed"),
                    IsExternalControlAllowed = el.GetAttributeBool("IsExternalControlAllowed"),
                    IsMediaFileAccessAllowed = el.GetAttributeBool("IsMediaFileAccessAllowed"),
                    IsGuest = el.GetAttributeBool("IsGuest"),
                };
                Parser.GetTags(el, user, tags);
                Parser.ParseAvailableCommands(el, user, commands, tags);
                _Users.Add(user);
            }
        }
    }
}
