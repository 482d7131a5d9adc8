using System.Collections.ObjectModel;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro.Sources
{
    /// <summary>
    /// Anything that pages with a priority and may be limited to some commands: users and
    /// hardware. Changes to the available commands or tags mark the design dirty unless
    /// BlockUpdates is set.
    /// </summary>
    public class PriorityCommandSource : PropertyNotifier
    {
        Priority _Priority;
        ObservableCollection<Command> _AvailableCommands = new ObservableCollection<Command>();
        ObservableCollection<Tag> _AvailableTags = new ObservableCollection<Tag>();

        public PriorityCommandSource()
        {
            _AvailableCommands.CollectionChanged += (s, e) => MarkDirty();
            _AvailableTags.CollectionChanged += (s, e) => MarkDirty();
        }

        void MarkDirty()
        {
            if (!BlockUpdates && DesignSettings.Current != null)
            {
                DesignSettings.Current.IsDirty = true;
            }
        }

        public Priority Priority
        {
            get { return _Priority; }
            set
            {
                if (_Priority != value)
                {
                    _Priority = value;
                    OnPropertyChanged("Priority");
                }
            }
        }

        public Collection<Command> AvailableCommands
        {
            get { return _AvailableCommands; }
        }

        public Collection<Tag> AvailableTags
        {
            get { return _AvailableTags; }
        }
    }
}
