using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Inventory;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Scheduling;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Snmp;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using System.Threading;
using System.Linq;

namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Container for all settings in a Paging System
    /// </summary>
    public class DesignSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The single shared instance returned by Current. Reset reuses it rather than replacing
        /// it, so anything bound to it stays bound.
        /// </summary>
        private static DesignSettings _Current = new DesignSettings();

        bool _IsLocal;
        bool _IsReflect;
        DefaultPriorityMode _DefaultPriorityMode;
        TimeOut _MessageTimeToLive;
        RetryCount _RetryCount;
        string _CoreModel;
        Pause _CancelMessagePause;
        bool _IsDirty;
        /// <summary>
        /// This is the only setting here with an explicit start value. The other enum settings
        /// start at their default (zero) value.
        /// </summary>
        MaxMessageLength _MaxMessageLength = MaxMessageLength.MessageLength60Seconds;
        ObservableCollection<Command> _Commands = new ObservableCollection<Command>();
        ObservableCollection<string> _RemoteDestinations = new ObservableCollection<string>();
        /// <summary>
        /// Created on the first read of CommandChoices. While it is null, the Commands handler
        /// skips syncing it.
        /// </summary>
        ObservableCollection<Command> _CommandChoices;
        PriorityManager _PriorityManager = new PriorityManager();
        ObservableCollection<PageStation> _PageStations = new ObservableCollection<PageStation>();
        ExternalControls.Manager _ExternalControls = new ExternalControls.Manager();
        InventoryQueryer _inventory = new InventoryQueryer();
        ObservableCollection<Zone> _Zones = new ObservableCollection<Zone>();
        ObservableCollection<String> _Preambles = new ObservableCollection<string>();
        ObservableCollection<String> _Messages = new ObservableCollection<string>();
        Tags.Manager _TagManager = new Tags.Manager();
        Security.UserManager _UserManager = new UserManager();
        /// <summary>
        /// Not created here, so SnmpManager stays null until it is assigned.
        /// </summary>
        Snmp.Manager _SnmpManager;
        Softphone.Manager _SoftphoneManager;
        Contacts.Manager _ContactsManager;
        UCIs.Manager _UciManager = new UCIs.Manager();
        bool _IsExportingEnabled;
        string _ExportAddress;
        string _ExportDirectory;
        string _ExportUser;
        string _ExportPassword;
        int _BgmCount;
        int _AuxCount;

        /// <summary>
        /// Occurs when ever a property changes in the <see cref="DesignSettings"/>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        Scheduling.Schedule _Schedule = new Scheduling.Schedule();

        /// <summary>
        /// Constructor
        /// </summary>
        public DesignSettings()
        {
            // A new instance starts clean. The field initializers above write fields directly and
            // never touch IsDirty.
            this._IsDirty = false;

            // On any change to Commands, this handler mirrors it into CommandChoices (once that
            // list exists). It also makes every schedule event re-read IsValid and marks the
            // settings dirty.
            this._Commands.CollectionChanged += (s, e) =>
            {
                if (this._CommandChoices != null)
                {
                    // Only Add, Remove, Replace and Reset are mirrored. Move leaves
                    // CommandChoices as it is.
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        if (e.NewItems != null)
                        {
                            foreach (var i in e.NewItems)
                            {
                                // Appended at the end, whatever index the command was inserted at
                                // in Commands.
                                this.CommandChoices.Add(i as Command);
                            }
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        if (e.OldItems != null)
                        {
                            foreach (var i in e.OldItems)
                            {
                                this.CommandChoices.Remove(i as Command);
                            }
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // The new command takes the old one's place.
                        this.CommandChoices[this.CommandChoices.IndexOf(e.OldItems[0] as Command)] = e.NewItems[0] as Command;
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        // Clear also drops Command.Empty, so it is added back to keep a "no
                        // command" choice.
                        this.CommandChoices.Clear();
                        this.CommandChoices.Add(TALDEZA.TaldeTro.Commands.Command.Empty);
                    }
                }

                // Runs for every schedule event on any command change, so their IsValid bindings
                // are re-read.
                foreach (var evt in this.Schedule.Events)
                {
                    evt.OnPropertyChanged("IsValid");
                }
                this.IsDirty = true;
            };

            // Only changes to zone membership are seen here, not edits inside a Zone.
            this._Zones.CollectionChanged += (s, e) =>
            {
                this.IsDirty = true;
            };

            // Removing a tag from the manager also strips it from every command, user and zone.
            this._TagManager.Tags.CollectionChanged += Tags_CollectionChanged;
        }

        private void Tags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Remove is handled. A Clear raises Reset and is ignored here.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ITagable t in this.Tagables)
                {
                    foreach (Tag tag in e.OldItems.OfType<Tag>())
                    {
                        t.Tags.Remove(tag);
                    }
                }
            }
        }

        /// <summary>
        /// Notify interested parties (namely the UI) that a property has changed
        /// </summary>
        /// <param name="propName">Name of the property that changed</param>
        protected void OnPropertyChanged(string propName)
        {
            // Handlers are raised before IsDirty is set, so during the event they still see its
            // old value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }

            // Every property routed through here marks the settings dirty, even when the assigned
            // value equals the old one.
            this.IsDirty = true;
        }

        /// <summary>
        /// Called to initialize qsys
        /// </summary>
        public void Initialize()
        {
            this.UserManager.Initialize();
        }

        /// <summary>
        /// Collection of remote destinations
        /// </summary>
        public ObservableCollection<string> RemoteDestinations
        {
            get { return this._RemoteDestinations; }
        }

        /// <summary>
        /// Info from a zone change should trigger all the pagestation filters to re-test
        /// constraints.
        /// </summary>
        /// <remarks>
        /// Correct behavior for this probably should be per zone, but
        /// think that getters might be cheap enough to recheck everything
        /// </remarks>
        public void UpdateSources()
        {
            // Every station is reset, whichever zone changed.
            foreach (var ps in this._PageStations)
            {
                ps.Reset();
            }
        }

        /// <summary>
        /// Indicates this admin is administered locally on the system runnning it.
        /// NOT loaded via ExtWebUI
        /// </summary>
        public bool IsLocal
        {
            get { return this._IsLocal; }
            set
            {
                this._IsLocal = value;
                // Raised directly rather than through OnPropertyChanged, so changing IsLocal never
                // marks the settings dirty. IsReflect, CoreModel, BgmCount and AuxCount follow the
                // same pattern.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsLocal"));
                }
            }
        }

        /// <summary>
        /// Indicates if this admin is part of a reflect session
        /// </summary>
        public bool IsReflect
        {
            get { return this._IsReflect; }
            set
            {
                this._IsReflect = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsReflect"));
                }
            }
        }

        /// <summary>
        /// Indicates if this settings has any output rules
        /// </summary>
        public bool HasPaging { get; set; }

        /// <summary>
        /// Indicates if this settings has a camera defined
        /// </summary>
        public bool HasCamera { get; set; }

        /// <summary>
        /// Reset this DesignSettings back to default, this is used when swtiching files
        /// and don't want to create a new object which all the UI Controls would need to be rebound
        /// to.
        /// </summary>
        public void Reset()
        {
            // Zones themselves are kept; only their tag lists are emptied.
            this.Schedule.Reset();
            this._PageStations.Clear();
            this.UserManager.Reset();
            // Raises Reset on Commands. CommandChoices goes back to just Command.Empty, schedule
            // events re-check IsValid, and IsDirty is set.
            this._Commands.Clear();

            this.PriorityManager.Reset();
            this.UciManager.Reset();
            this.SnmpManager = null;
            this.SoftphoneManager = null;
            this.ContactsManager = null;

            foreach (var i in this.Zones)
            {
                i.Tags.Clear();
            }

            // Zone tags were cleared above because the Tags handler ignores Reset.
            this.TagManager.Tags.Clear();
            // Must stay last, because the clears above set IsDirty through the collection
            // handlers.
            this.IsDirty = false;
        }

        /// <summary>
        /// Get or Set the identifier for this settings
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Settings version.  Wasn't being used - was setting to the CLR version
        /// which has led to some confusion.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Get the current version as a string
        /// </summary>
        public static Version CurrentVersion
        {
            // Version of the assembly containing this class, not of a loaded settings file.
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// Mode for creating new priorities
        /// </summary>
        public TALDEZA.TaldeTro.DefaultPriorityMode DefaultPriorityMode
        {
            get { return this._DefaultPriorityMode; }
            set
            {
                this._DefaultPriorityMode = value;
                this.OnPropertyChanged("DefaultPriorityMode");
            }
        }

        /// <summary>
        /// Max duration of a wait message
        /// </summary>
        public TimeOut MessageTimeToLive
        {
            get { return this._MessageTimeToLive; }
            set
            {
                this._MessageTimeToLive = value;
                this.OnPropertyChanged("MessageTimeToLive");
            }
        }

        /// <summary>
        /// Max number of retrys for reciving confirmation that a message judt went out
        /// </summary>
        public TALDEZA.TaldeTro.RetryCount RetryCount
        {
            get { return this._RetryCount; }
            set
            {
                // RetryCount and ExportPassword only notify, and so only mark dirty, when the
                // value actually changes.
                if (this._RetryCount != value)
                {
                    this._RetryCount = value;
                    this.OnPropertyChanged("RetryCount");
                }
            }
        }

        /// <summary>
        /// if multiple cores are in the system the model is specified here
        /// </summary>
        public string CoreModel
        {
            get { return this._CoreModel; }
            set
            {
                if (this._CoreModel != value)
                {
                    this._CoreModel = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CoreModel"));
                    }
                }
            }
        }

        /// <summary>
        /// Time between the end of a page output and the return of the output
        /// to where it was before the page.
        /// </summary>
        public TALDEZA.TaldeTro.Pause CancelMessagePause
        {
            get { return this._CancelMessagePause; }
            set
            {
                this._CancelMessagePause = value;
                this.OnPropertyChanged("CancelMessagePause");
            }
        }

        /// <summary>
        /// Indicates if any updates have been made to this DesignSettings file. A true value should trigger a save.
        /// </summary>
        public bool IsDirty
        {
            get { return this._IsDirty; }
            set
            {
                // Raises PropertyChanged directly. Going through OnPropertyChanged would set
                // IsDirty again from inside its own setter.
                if (this._IsDirty != value)
                {
                    this._IsDirty = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsDirty"));
                    }
                }
            }
        }

        /// <summary>
        /// Mode for controling the default max message length
        /// </summary>
        public MaxMessageLength MaxMessageLength
        {
            get { return this._MaxMessageLength; }
            set
            {
                this._MaxMessageLength = value;
                this.OnPropertyChanged("MaxMessageLength");
            }
        }

        /// <summary>
        /// Collection of Commands
        /// </summary>
        public System.Collections.ObjectModel.Collection<Command> Commands
        {
            // The object returned is the ObservableCollection whose handler keeps CommandChoices
            // in sync.
            get { return this._Commands; }
        }

        /// <summary>
        /// A copy of the Commands collection - needed for a "no command" item
        /// in the combobox choices.  Otherwise clearing the selection clears the command
        /// and we have broken references.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Command> CommandChoices
        {
            get
            {
                // Built on first read: Command.Empty, then the current commands. With commands A
                // and B the list is Empty, A, B. Later changes arrive through the Commands
                // handler.
                if (this._CommandChoices == null)
                {
                    this._CommandChoices = new ObservableCollection<Command>();
                    this._CommandChoices.Add(Command.Empty);
                    foreach (var c in this._Commands)
                    {
                        this._CommandChoices.Add(c);
                    }
                }
                return this._CommandChoices;
            }
        }

        private IEnumerable<TALDEZA.TaldeTro.Tags.ITagable> Tagables
        {
            get
            {
                // Union drops items that compare equal under the types' default equality.
                return this._Commands.Cast<ITagable>()
                       .Union(this.UserManager.Users.Cast<ITagable>())
                       .Union(this._Zones.Cast<ITagable>());
            }
        }

        /// <summary>
        /// Manager for priorities and slpas
        /// </summary>
        public PriorityManager PriorityManager
        {
            get { return this._PriorityManager; }
        }

        /// <summary>
        /// Collect of page stations
        /// </summary>
        public System.Collections.ObjectModel.Collection<PageStation> PageStations
        {
            get { return this._PageStations; }
        }

        /// <summary>
        /// Manager for external contorls
        /// </summary>
        public ExternalControls.Manager ExternalControls
        {
            get { return this._ExternalControls; }
        }

        /// <summary>
        /// Configuration for the source list
        /// </summary>
        public InventoryQueryer Inventory
        {
            get { return this._inventory; }
        }

        /// <summary>
        /// Enable logging to a file directory
        /// </summary>
        public bool IsExportingEnabled
        {
            get { return this._IsExportingEnabled; }
            set
            {
                this._IsExportingEnabled = value;
                this.OnPropertyChanged("IsExportingEnabled");
            }
        }

        /// <summary>
        /// Ip or qualified address for the target
        /// </summary>
        public string ExportAddress
        {
            get { return this._ExportAddress; }
            set
            {
                this._ExportAddress = value;
                this.OnPropertyChanged("ExportAddress");
            }
        }

        /// <summary>
        /// Directory to log to.
        /// </summary>
        /// <remarks>
        /// Feature enhancement would use UI to make sure "exists", but we should probably never... not sure.
        /// </remarks>
        public string ExportDirectory
        {
            get { return this._ExportDirectory; }
            set
            {
                this._ExportDirectory = value;
                this.OnPropertyChanged("ExportDirectory");
            }
        }

        /// <summary>
        /// User name if the directory access requires it
        /// </summary>
        public string ExportUser
        {
            get { return this._ExportUser; }
            set
            {
                this._ExportUser = value;
                this.OnPropertyChanged("ExportUser");
            }
        }

        /// <summary>
        /// Password is the directory access requires it - clear text.
        /// </summary>
        public string ExportPassword
        {
            get { return this._ExportPassword; }
            set
            {
                if (value != this._ExportPassword)
                {
                    this._ExportPassword = value;
                    this.OnPropertyChanged("ExportPassword");
                }
            }
        }

        /// <summary>
        /// Collection of <see cref="Zone"/>s
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Zone> Zones
        {
            get { return this._Zones; }
        }

        /// <summary>
        /// Collection of preambles.
        /// </summary>
        /// <remarks>
        /// Moved away from "CommandType" in prep for categories/groups
        /// </remarks>
        public System.Collections.ObjectModel.Collection<string> Preambles
        {
            get { return this._Preambles; }
        }

        /// <summary>
        /// Collection of Paging messages
        /// </summary>
        /// <remarks>
        /// Moved away from "CommandType" in prep for categories/groups
        /// </remarks>
        public System.Collections.ObjectModel.Collection<string> Messages
        {
            get { return this._Messages; }
        }

        /// <summary>
        /// Manager for tags
        /// </summary>
        public TALDEZA.TaldeTro.Tags.Manager TagManager
        {
            get { return this._TagManager; }
        }

        /// <summary>
        /// Manager for logins
        /// </summary>
        public UserManager UserManager
        {
            get { return this._UserManager; }
        }

        /// <summary>
        /// Settings for snpm
        /// </summary>
        public Snmp.Manager SnmpManager
        {
            get { return this._SnmpManager; }
            set
            {
                this._SnmpManager = value;
                this.OnPropertyChanged("SnmpManager");
            }
        }

        /// <summary>
        /// Settings for the softphones, null until loaded
        /// </summary>
        public Softphone.Manager SoftphoneManager
        {
            get { return this._SoftphoneManager; }
            set
            {
                this._SoftphoneManager = value;
                this.OnPropertyChanged("SoftphoneManager");
            }
        }

        /// <summary>
        /// The contact books, null until loaded
        /// </summary>
        public Contacts.Manager ContactsManager
        {
            get { return this._ContactsManager; }
            set
            {
                this._ContactsManager = value;
                this.OnPropertyChanged("ContactsManager");
            }
        }

        /// <summary>
        /// The user control interfaces of the design
        /// </summary>
        public UCIs.Manager UciManager
        {
            get { return this._UciManager; }
        }

        /// <summary>
        /// Convinence method to _Zones.Count
        /// </summary>
        /// <remarks>
        /// It can be read and assigned to "reset" the zone collection
        /// </remarks>
        public int ZoneCount
        {
            get { return this._Zones.Count; }
            set
            {
                // Assigning replaces every zone, non-local ones included, with numbered local
                // zones. For 3 this gives "Zone 1" to "Zone 3" with OutputIndex 1 to 3. Zero or a
                // negative value leaves the list empty. Each Clear and Add marks the settings
                // dirty through the Zones handler.
                this._Zones.Clear();
                for (int i = 1; i <= value; i++)
                {
                    this._Zones.Add(new Zone() { Name = string.Format("Zone {0}", i), OutputIndex = i, Group = "Local", IsLocal = true });
                }
                // The notification names HasPaging as well as ZoneCount.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("HasPaging"));
                    PropertyChanged(this, new PropertyChangedEventArgs("ZoneCount"));
                }
            }
        }

        /// <summary>
        /// Convinence method to _BgmCount
        /// </summary>
        public int BgmCount
        {
            get { return this._BgmCount; }
            set
            {
                // Stored as given, with no range check.
                this._BgmCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BgmCount"));
                }
            }
        }

        /// <summary>
        /// Convinence method to _AuxCount
        /// </summary>
        public int AuxCount
        {
            get { return this._AuxCount; }
            set
            {
                this._AuxCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AuxCount"));
                }
            }
        }

        /// <summary>
        /// Indicates CoreManager addressing was used for an older system and if is should be used on next save
        /// </summary>
        public bool HasCoreManager { get; internal set; }
        /// <summary>
        /// Get the schedule
        /// </summary>
        public Schedule Schedule
        {
            get { return this._Schedule; }
        }
        /// <summary>
        /// Get the current and only - or active - design settings
        /// </summary>
        public static DesignSettings Current
        {
            get { return DesignSettings._Current; }
        }

        /// <summary>
        /// Extracts and applies if necessary the files found in the specified location
        /// </summary>
        /// <param name="path"></param>
        public static async void DefaultExtract(string path)
        {
            // Does nothing when settings/paging_config.xml already exists under path. Otherwise it
            // builds defaults from paging_resources.xml into Current, saves them unless that
            // failed, and then resets Current.
            string pagingpath = Path.Combine(path, "settings");

            if (!File.Exists(Path.Combine(pagingpath, "paging_config.xml")))
            {
                if (!Directory.Exists(pagingpath)) Directory.CreateDirectory(pagingpath);

                try
                {
                    // The shared instance is filled in place to hold the defaults while they are
                    // saved.
                    Current.Initialize();

                    var doc = new XmlDocument();
                    doc.Load(Path.Combine(path, "paging_resources.xml"));

                    // Current's collections may be bound to UI controls, so they are changed on
                    // the dispatcher thread. Without an Application, the load runs inline.
                    if (Application.Current == null || Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                    {
                        ParseResources.LoadPagingConfig(doc, Current);
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ParseResources.LoadPagingConfig(doc, Current);
                        });
                    }

                    // Callers get control back at this await and cannot wait for the save or the
                    // reset. The code after it may resume on another thread, so the thread check
                    // is repeated.
                    await Extract.Save(AsyncFile.Local(path), Current);
                }
                catch (Exception e)
                {
                    // A failure is only written to the console. Nothing is saved then, so the
                    // defaults are built again on the next call.
                    System.Console.WriteLine("error extracting deafault settings {0}", e.Message);
                }

                if (Application.Current == null || Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                {
                    // Empties the defaults from Current after saving and leaves IsDirty false.
                    Current.Reset();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Current.Reset();
                    });
                }
            }
        }
    }
}
