using System;

namespace TALDEZA.TaldeTro.Sources
{
    /// <summary>
    /// A device of the design that pages: its name and model, its priority and whether it is
    /// limited to its available commands.
    /// </summary>
    public class Hardware : PriorityCommandSource
    {
        string _Name;
        Nullable<bool> _IsPriorityOverridden = false;
        Nullable<bool> _LimitAvailableCommands = false;

        /// <summary>
        /// The model shown to the user.
        /// </summary>
        public virtual string Type
        {
            get { return ""; }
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
                }
            }
        }

        public Nullable<bool> IsPriorityOverridden
        {
            get { return _IsPriorityOverridden; }
            set
            {
                if (_IsPriorityOverridden != value)
                {
                    _IsPriorityOverridden = value;
                    OnPropertyChanged("IsPriorityOverridden");
                }
            }
        }

        public Nullable<bool> LimitAvailableCommands
        {
            get { return _LimitAvailableCommands; }
            set
            {
                if (_LimitAvailableCommands != value)
                {
                    _LimitAvailableCommands = value;
                    OnPropertyChanged("LimitAvailableCommands");
                }
            }
        }

        /// <summary>
        /// Back to the design's default priority, not overridden, with every command available.
        /// </summary>
        public virtual void Reset()
        {
            Priority = DesignSettings.Current.PriorityManager.DefaultPriority;
            IsPriorityOverridden = false;
            LimitAvailableCommands = false;
            AvailableCommands.Clear();
            AvailableTags.Clear();
        }
    }
}
