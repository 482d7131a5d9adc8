/*
 * Four-button station model with user logon, a logoff timeout and lists of allowed users and tags.
 * Changes to either list mark the design dirty unless updates are blocked. PageStation.ToXml
 * writes these settings through a type check, and the FromXml override reads them after the shared
 * fields.
 */
namespace TALDEZA.TaldeTro.Sources
{
    using TALDEZA.TaldeTro;
    using TALDEZA.TaldeTro.Commands;
    using TALDEZA.TaldeTro.Configuration;
    using TALDEZA.TaldeTro.Security;
    using TALDEZA.TaldeTro.Tags;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /*
     * Page Stations 
     */
    public class PageStation1600 : PageStation
    {
        public PageStation1600() : base(4)
        {
            // Every add, remove or clear on the allowed users or tags marks the design dirty,
            // unless BlockUpdates is set.
            _AllowedUsers.CollectionChanged += (s, e) =>
            {
                if (!BlockUpdates)
                {
                    DesignSettings.Current.IsDirty = true;
                }
            };

            _AllowedTags.CollectionChanged += (s, e) =>
            {
                if (!BlockUpdates)
                {
                    DesignSettings.Current.IsDirty = true;
                }
            };
        }

        public override string Type
        {
            // This label differs from CodeModel, which is what ToXml writes as the station's Type
            // attribute.
            get { return "PS-1600s"; }
        }

        public static string CodeModel
        {
            get { return "4_preset_keypad"; }
        }


        protected override string Model
        {
            get { return CodeModel; }
        }

        public override bool IsLogonAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// The defaults are no logon, no user limit and no logoff timeout. The fields are nullable
        /// so a multi-edit Value can carry null for mixed.
        /// </summary>
        Nullable<bool> _IsLogonRequired = false;
        Nullable<bool> _LimitAvailableUsers = false;
        Nullable<TimeOut> _LogoffTimeOut = TimeOut.None;

        public Nullable<bool> IsLogonRequired
        {
            get { return _IsLogonRequired; }
            set
            {
                if (_IsLogonRequired != value)
                {
                    _IsLogonRequired = value;
                    OnPropertyChanged("IsLogonRequired");
                }
            }
        }

        public Nullable<bool> LimitAvailableUsers
        {
            get { return _LimitAvailableUsers; }
            set
            {
                if (_LimitAvailableUsers != value)
                {
                    _LimitAvailableUsers = value;
                    OnPropertyChanged("LimitAvailableUsers");
                }
            }
        }

        public Nullable<TimeOut> LogoffTimeOut
        {
            get { return _LogoffTimeOut; }
            set
            {
                if (_LogoffTimeOut != value)
                {
                    _LogoffTimeOut = value;
                    OnPropertyChanged("LogoffTimeOut");
                }
            }
        }

        public override void Reset()
        {
            base.Reset();

            // PageStations 1600's can have multiple available users
            AllowedUsers.Clear();
            // Clearing raises CollectionChanged, so a reset marks the design dirty unless
            // BlockUpdates is set.
            AllowedTags.Clear();
        }

        ObservableCollection < User > _AllowedUsers = new ObservableCollection<User>();
        ObservableCollection < Tag > _AllowedTags = new ObservableCollection<Tag>();

        public ObservableCollection < User > AllowedUsers
        {
            get { return _AllowedUsers; }
        }

        public ObservableCollection < Tag > AllowedTags
        {
            get { return _AllowedTags; }
        }

        public override void FromXml(System.Xml.XmlElement psEl)
        {
            // The base parses the buttons, revert settings and priority first, then the
            // model-specific attributes follow.
            base.FromXml(psEl);

            IsLogonRequired = psEl.GetAttributeBool("RequireLogon");
            LimitAvailableCommands = psEl.GetAttributeBool("LimitAvailableCommands");
            LimitAvailableUsers = psEl.GetAttributeBool("LimitAvailableUsers");
            LogoffTimeOut = (TimeOut)psEl.GetAttributeInt("LogoffTimeout");
            // The command lookup is rebuilt here, separately from the one ParseButtons made.
            Parser.ParseAvailableCommands(psEl, this,
                DesignSettings.Current.Commands.ToDictionary(c => c.Guid),
                DesignSettings.Current.TagManager.TagDict);
            // When called from StationsFromXml, Reset has already emptied these collections before
            // the parser fills them.
            Parser.ParseAllowedUsers(psEl, AllowedUsers, AllowedTags, DesignSettings.Current.TagManager.TagDict);
        }
    }
}
