/*
 * A contact list, either local with its own entries or LDAP with connection and query settings,
 * that raises change notification for each setting. Its constructor points a collection watcher at
 * Entries so that adding, removing or editing any entry marks the current design dirty. SortName
 * gives a sortable wrapper of Name and is left out of JSON.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TALDEZA.Common;

namespace TALDEZA.TaldeTro.Contacts
{
    [Serializable]
    public class Book : PropertyNotifier
    {
        BookType _Type;
        string _Name;
        string _Server;
        string _User;
        string _Password;
        string _Dn;
        bool _Sub;
        string _Filter;
        string _DisplayAttribute;
        string _NumberAttribute;

        /// <summary>
        /// Raises CollectionChanged for list changes and ItemChanged for property changes on the
        /// entries it watches.
        /// </summary>
        ObservableCollectionWatcher<LocalEntry> _LocalEntryWatcher = new ObservableCollectionWatcher<LocalEntry>();
        ObservableCollection<LocalEntry> _Entries = new ObservableCollection<LocalEntry>();

        public Book()
        {
            // The watcher follows the collection instance present at construction.
            _LocalEntryWatcher.Collection = Entries;
            _LocalEntryWatcher.CollectionChanged += (s, e) =>
                {
                    // No current design means there is nothing to mark dirty.
                    if (DesignSettings.Current != null)
                        DesignSettings.Current.IsDirty = true;
                };
            _LocalEntryWatcher.ItemChanged += (s, i, p) =>
                {
                    if (DesignSettings.Current != null)
                        DesignSettings.Current.IsDirty = true;
                };
        }

        /// <summary>
        /// Written and read as the enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BookType Type
        {
            get { return _Type; }
            set { _Type = value; OnPropertyChanged("Type"); }
        }

        public string Name
        {
            get { return _Name; }
            // SortName is derived from Name, so it is raised here too.
            set { _Name = value; OnPropertyChanged("Name"); OnPropertyChanged("SortName"); }
        }
        [JsonIgnore]
        public LogicalString SortName
        {
            // A new wrapper each read, built from the current Name.
            get { return new LogicalString() { String = this.Name }; }
        }
        public ObservableCollection<LocalEntry> Entries
        {
            get { return _Entries; }
            set { _Entries = value; }
        }

        public string Server
        {
            get { return _Server; }
            set { _Server = value; OnPropertyChanged("Server"); }
        }

        public string User
        {
            get { return _User; }
            set { _User = value; OnPropertyChanged("User"); }
        }

        public string Password
        {
            get { return _Password; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged only when the value
                // really changes.
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string Dn
        {
            get { return _Dn; }
            set { _Dn = value; OnPropertyChanged("Dn"); }
        }

        public bool Sub
        {
            get { return _Sub; }
            set { _Sub = value; OnPropertyChanged("Sub"); }
        }
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; OnPropertyChanged("Filter"); }
        }
        public string DisplayAttribute
        {
            get { return _DisplayAttribute; }
            set { _DisplayAttribute = value; OnPropertyChanged("DisplayAttribute"); }
        }

        public string NumberAttribute
        {
            get { return _NumberAttribute; }
            set { _NumberAttribute = value; OnPropertyChanged("NumberAttribute"); }
        }
    }
}
