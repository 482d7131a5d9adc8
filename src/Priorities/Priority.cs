/*
 * Holds one priority's editable settings with change notification and derives a display colour
 * from its Level. The manager assigns Index and Level from list position, so setting Level also
 * raises Color. Priorities order by Level. The data-error indexer checks the name against every
 * other priority in the current design's manager.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace TALDEZA.TaldeTro.Priorities
{
    public class Priority : PropertyNotifier, IComparable, System.ComponentModel.IDataErrorInfo
    {
        private string _Name;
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

        private bool _Retry;
        public bool Retry
        {
            get { return _Retry; }
            set
            {
                if (_Retry != value)
                {
                    _Retry = value;
                    OnPropertyChanged("Retry");
                }
            }
        }

        private bool _Archive;
        public bool Archive
        {
            get { return _Archive; }
            set
            {
                if (_Archive != value)
                {
                    _Archive = value;
                    OnPropertyChanged("Archive");
                }
            }
        }

        private bool _Split;
        public bool Split
        {
            get { return _Split; }
            set
            {
                if (_Split != value)
                {
                    _Split = value;
                    OnPropertyChanged("Split");
                }
            }
        }

        private int _Index;
        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index != value)
                {
                    _Index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// The owner sets this from list position, from 1.0 for the top entry down to 0.0 for the
        /// bottom one. Color is computed from it, so a second notification is raised for Color.
        /// </summary>
        private double _Level;
        public double Level
        {
            get { return _Level; }
            set
            {
                if (_Level != value)
                {
                    _Level = value;
                    OnPropertyChanged("Level");
                    OnPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Runs from light green at 0 through light yellow at 0.5 to a light red at 1. Level 0.25
        /// gives R=128+0.25*2*128=192, so (192,255,128). Level 0.75 gives G=255-128*0.5=191, so
        /// (255,191,128). The split at 0.5 keeps each byte cast in range for Level 0..1.
        /// </summary>
        public Color Color
        {
            get
            {
                if (Level >= 0.5)
                    return Color.FromRgb(255, (byte)(255 - 128 * (Level * 2 - 1)), 128);

                return Color.FromRgb((byte)(128 + Level * 2 * 128), 255, 128);
            }
        }

        /// <summary>
        /// Orders by Level only. Anything that is not a Priority, null included, sorts before this
        /// one.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as Priority;
            if (other != null)
                return Level.CompareTo(other.Level);

            return 1;
        }

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Validates only Name. A null or empty name is an error, and so is a name that matches
        /// another priority's in the current design, ignoring case. This instance is excluded by
        /// reference. Any other property name returns null, which means valid.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (name == "Name")
                {
                    if (String.IsNullOrEmpty(Name))
                        return "Priority names required";

                    if (DesignSettings.Current.PriorityManager.Priorities.Any(p => !ReferenceEquals(p, this)
                        && String.Compare(p.Name, Name, true) == 0))
                        return "Priority names must be unique";
                }

                return null;
            }
        }
    }
}
