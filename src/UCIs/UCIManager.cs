/*
 * Holds the list of UCI entries and saves or restores each entry's logon flag and its allowed
 * users and tags as XML. ToXml writes a UCIs element with one UCI child per entry. FromXml only
 * updates entries already in the collection, matched by Name, so the collection must be filled
 * before loading. Each UCI marks the design settings modified when its logon flag or either
 * allowed list changes, unless BlockUpdates is set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Security;
using System.Xml;
using System.ComponentModel;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.UCIs
{
    public class Manager
    {
        ObservableCollection<UCI> _UCIs = new ObservableCollection<UCI>();

        public Collection<UCI> UCIs
        {
            get { return _UCIs; }
        }

        public void Reset()
        {
            _UCIs.Clear();
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("UCIs");
            foreach (UCI item in this.UCIs)
            {
                writer.WriteStartElement("UCI");
                writer.WriteAttributeString("Name", item.Name);

                // SetAttribute skips a null value, so an undecided logon flag produces no
                // attribute, and reading it back yields false.
                writer.SetAttribute("IsLogonRequired", item.IsLogonRequired);

                Extract.ExtractAvailableUsers(writer, item.AllowedUsers, item.AllowedTags);

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void FromXml(XmlElement root)
        {
            // ToDictionary throws on a duplicate or null Name, so every UCI needs a distinct,
            // non-null name before loading.
            var lookup = this.UCIs.ToDictionary(u => u.Name);

            Dictionary<string, Tags.Tag> tagsById = DesignSettings.Current.TagManager.Tags.ToDictionary(t => t.Guid);

            foreach (XmlElement el in root.SelectNodes("UCIs/UCI").OfType<XmlElement>())
            {
                string name = el.GetAttribute("Name");
                UCI user;
                // Saved entries with no UCI of the same name are skipped; nothing is added to the
                // collection.
                if (lookup.TryGetValue(name, out user))
                {
                    user.IsLogonRequired = el.GetAttributeBool("IsLogonRequired");

                    Parser.ParseAllowedUsers(el, user.AllowedUsers, user.AllowedTags, tagsById);
                }
            }
        }
    }

    public class UCI : INotifyPropertyChanged, IMultiEditTarget 
    {
        public string Name { get; set; }
        public string FileName { get; set; }

        bool _BlockUpdates;
        public bool BlockUpdates
        {
            get { return _BlockUpdates; }
            set { _BlockUpdates = value; }
        }

        /// <summary>
        /// Starts as false rather than null.
        /// </summary>
        bool? _IsLogonRequired = false;
        public bool? IsLogonRequired
        {
            get { return _IsLogonRequired; }
            set
            {
                if (_IsLogonRequired != value)
                {
                    _IsLogonRequired = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsLogonRequired"));
                    // While BlockUpdates is set, a change still raises PropertyChanged but does
                    // not mark the design as modified.
                    if (!BlockUpdates) DesignSettings.Current.IsDirty = true;
                }
            }
        }

        ObservableCollection<User> _AllowedUsers = new ObservableCollection<User>();
        public ObservableCollection<User> AllowedUsers
        {
            get { return _AllowedUsers; }
        }

        ObservableCollection<Tags.Tag> _AllowedTags = new ObservableCollection<Tags.Tag>();
        public ObservableCollection<Tags.Tag> AllowedTags
        {
            get { return _AllowedTags; }
        }

        public UCI()
        {
            // Any add, remove or reset of either allowed list marks the design modified, unless
            // BlockUpdates is set.
            _AllowedUsers.CollectionChanged += (s, e) => { if (!BlockUpdates) DesignSettings.Current.IsDirty = true; };
            _AllowedTags.CollectionChanged += (s, e) => { if (!BlockUpdates) DesignSettings.Current.IsDirty = true; };
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
