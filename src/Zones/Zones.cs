/*
 * Models output zones: local ones addressed by a 1-based output index and remote ones grouped by
 * destination name, all kept in DesignSettings.Current.Zones. FromXml updates existing local zones
 * in place, adds saved remote zones only for destinations still listed, then adds one DummyZone
 * per remote destination. ToXml writes every zone except those dummies. ZoneList holds a set of
 * zones and raises a ZoneString change whenever the list or any member zone changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.Common;

namespace TALDEZA.TaldeTro.Zones
{
    public class Zone : INotifyPropertyChanged, ITagable, IDataErrorInfo, IComparable
    {
        private string _Name;

        public Zone()
        {
            // Every change to the tag list marks the design modified; unlike UCI, there is no
            // switch to suppress it.
            _Tags.CollectionChanged += (s, e) => DesignSettings.Current.IsDirty = true;
        }

        public int CompareTo(object o)
        {
            Zone z = o as Zone;
            if (this == z) return 0;
            // A null or non-Zone argument sorts after this zone.
            if (z == null) return -1;
            // Two locals compare by OutputIndex; two remotes compare by Group, then Name, with
            // logical ordering so "Zone 2" precedes "Zone 10"; a local always precedes a remote.
            if (IsLocal && z.IsLocal)
            {
                return OutputIndex.CompareTo(z.OutputIndex);
            }
            else if (!IsLocal && !z.IsLocal)
            {
                int r = Util.StrCmpLogicalW(Group, z.Group);
                if (r != 0) return r;
                return Util.StrCmpLogicalW(Name, z.Name);
            }
            else if (!IsLocal)
            {
                return 1;
            }
            return -1;
        }


        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                    // Label is derived from Name, so both are announced; changing Group or IsLocal
                    // does not refresh Label.
                    OnPropertyChanged("Label");
                }
            }
        }

        public string Label
        {
            // Remote zones are labelled with their group first, e.g. Group "Hall" and Name "Left"
            // give "Hall Left".
            get { return IsLocal ? Name : string.Format("{0} {1}", Group, Name); }
        }

        public string Group { get; set; }

        public bool IsLocal { get; set; }

        int _OutputIndex;
        public int OutputIndex
        {
            get { return _OutputIndex; }
            set { if (_OutputIndex != value) { _OutputIndex = value; OnPropertyChanged("OutputIndex"); } }
        }

        ObservableCollection<Tag> _Tags = new ObservableCollection<Tag>();
        public ObservableCollection<Tag> Tags { get { return _Tags; } }


        #region INotifyProperty 
        /// <summary>
        /// An empty handler is attached up front so OnPropertyChanged can raise the event without a
        /// null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public void OnPropertyChanged(string propName)
        {
            PropertyChanged(this,
                new PropertyChangedEventArgs(propName));
        }


        #endregion

        #region IDataError //Zone
        public string Error
        {
            get { return null; }
        }
        public string this[string name]
        {
            get
            {
                if (name == "Name")
                {
                    // if string is empty it is not valid
                    if (String.IsNullOrEmpty(Name))
                        return "Zone name required";
                    // Names only need to be unique within a group, ignoring case, so a local and a
                    // remote zone may share a name.
                    if (DesignSettings.Current.Zones.Any(z => z != this && string.Compare(z.Name, this.Name, true) == 0 && string.Compare(z.Group, this.Group, true) == 0))
                        return "Zone names must be unique";

                }

                return null;
            } //this
        }
        #endregion

        #region Serialization/Deserialization

        public static void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Zones");
          
            foreach (Zone z in DesignSettings.Current.Zones)
            {
                if (z is DummyZone) continue; // don't save the dummy remote zones

                writer.WriteStartElement("Zone");
                writer.SetAttribute("Index", z.OutputIndex);
                writer.WriteAttributeString("Name", z.Name);
                writer.SetAttribute("IsLocal", z.IsLocal);
                writer.WriteAttributeString("Group", z.Group);
                Extract.DumpTags(writer, z);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public static void FromXml(XmlElement rootEl)
        {
            //scan input xml for Zone elements

            Dictionary<string, Tag> tagsById = DesignSettings.Current.TagManager.Tags.ToDictionary(t => t.Guid);

            foreach (var el in rootEl.SelectNodes("Zones/Zone").OfType<XmlElement>())
            {
                // A missing IsLocal attribute counts as local, unlike the usual false default.
                bool isLocal = el.GetAttributeBool("IsLocal", true);
                string group = el.GetAttribute("Group");
                string name = el.GetAttribute("Name");
                if (isLocal)
                {
                    int index = el.GetAttributeInt("Index");
                    // Index is 1-based, so index 3 updates Zones[2]; 0, which is also the result
                    // for a missing or unparsable attribute, and anything above ZoneCount are
                    // ignored.
                    if (index > 0 && index <= DesignSettings.Current.ZoneCount)
                    {
                        // The entry is modified in place, so Zones must already hold at least
                        // ZoneCount entries before loading.
                        Zone zone = DesignSettings.Current.Zones[index - 1];
                        zone.Group = "Local";
                        zone.IsLocal = true;
                        if (!string.IsNullOrEmpty(name))
                            zone.Name = name;
                        Parser.GetTags(el, zone, tagsById);
                    }
                }
                else if (DesignSettings.Current.RemoteDestinations.Contains(group))
                {
                    // Reached only when the saved group is still among RemoteDestinations; remote
                    // entries for any other group are dropped.
                    Zone zone = new Zone() { IsLocal = isLocal, Group = group, Name = name };
                    Parser.GetTags(el, zone, tagsById);
                    DesignSettings.Current.Zones.Add(zone);
                }
            }

            // Populate remote with a setting that indicates the group
            // exists
            foreach (string group in DesignSettings.Current.RemoteDestinations)
            {
                // One DummyZone is added per destination on each call, even for groups that
                // already received real zones; ToXml skips these so they never reach the file.
                DesignSettings.Current.Zones.Add(new DummyZone() { Group = group, Name = "big dummy", IsLocal = false });
            }
        }

        #endregion
    }

    /// <summary>
    /// A marker subclass with no members; only its type matters, so that ToXml can skip it.
    /// </summary>
    public class DummyZone : Zone
    {

    }

    public class ZoneList : PropertyNotifier
    {
        ObservableCollection<Zone> _Zones = new ObservableCollection<Zone>();

        public ZoneList()
        {
            _Zones.CollectionChanged += _Zones_CollectionChanged;			
        }

        /// <summary>
        /// ZoneString is refreshed on every list change, and a handler is attached to each added
        /// zone and detached from each removed one, so later property changes also refresh it.
        /// </summary>
        void _Zones_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ZoneString");

            if (e.NewItems != null)
            {
                foreach (Zone z in e.NewItems)
                    z.PropertyChanged += ZoneTag_PropertyChanged;
            }
            if (e.OldItems != null)
            {
                foreach (Zone z in e.OldItems)
                    z.PropertyChanged -= ZoneTag_PropertyChanged;
            }
        }

        void ZoneTag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("ZoneString");
        }

        public System.Collections.ObjectModel.Collection<Zone> Zones
        {
            get { return _Zones; }
        }

        public string ZoneString
        {
            get
            {
                if (_Zones.Count == 0)
                    return "No zones selected";
                // Each label is quoted and the results are joined with commas, e.g. "'Main', 'Hall
                // Left'".
                return string.Join(", ", this.Zones.Select(z => string.Format("'{0}'",z.Label)).ToArray());
            }
        }
    }
}
