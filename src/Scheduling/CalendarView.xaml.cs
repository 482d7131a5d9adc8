/*
 * Code-behind for a calendar that shows one day, one week or one month of the shared schedule. The
 * mode depends on which toggle is checked: _Day, _Weeks, or neither for the month. UpdateDays is
 * the one rebuild path. It refills Days from the schedule, flattens their occurrences into
 * AllOccurrences and picks FirstDay. It runs on construction, on Loaded, on every Date change, on
 * a mode change, after an accepted edit, and on any change to the schedule's event list while the
 * view is loaded. Prev and Next move Date by the unit of the current mode. Double-clicks and the
 * routed commands create, edit or delete events through EventEditDialog and the schedule.
 */
using ActiproSoftware.Windows.Controls.Editors;
using TALDEZA.Common;
using TALDEZA.TaldeTro.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALDEZA.TaldeTro.Scheduling
{
    public partial class CalendarView : UserControl
    {
        public static readonly RoutedUICommand AddEvent = new RoutedUICommand("Add Event", "Add Event", typeof(CalendarView));
        public static readonly RoutedUICommand EditEvent = new RoutedUICommand("Edit Event", "Edit Event", typeof(CalendarView));
        public static readonly RoutedUICommand DeleteEvent = new RoutedUICommand("Delete Event", "Delete Event", typeof(CalendarView));

        /// <summary>
        /// Changing Date re-runs UpdateDays through OnDateChanged, so setting Date is enough to
        /// move the view.
        /// </summary>
        public static DependencyProperty DateProperty = DependencyProperty.Register(
            "Date", typeof(DateTime), typeof(CalendarView), new PropertyMetadata(new PropertyChangedCallback(OnDateChanged)));

        public static DependencyProperty DateFormatProperty = DependencyProperty.Register(
            "DateFormat", typeof(string), typeof(CalendarView));

        /// <summary>
        /// UpdateDays sets this. CreateNewEvent uses it as the default day for events added from
        /// the grid or the AddEvent command.
        /// </summary>
        public static DependencyProperty FirstDayProperty = DependencyProperty.Register(
           "FirstDay", typeof(Day), typeof(CalendarView));

        /// <summary>
        /// Every occurrence of the visible days, in day order. It is cleared and rebuilt on each
        /// update.
        /// </summary>
        private RangeObservableCollection<EventOccurrence> _AllOccurrences = new RangeObservableCollection<EventOccurrence>();

        /// <summary>
        /// The visible days in display order. Entries of type EmptyDay are skipped when FirstDay is
        /// chosen.
        /// </summary>
        private RangeObservableCollection<Day> _Days = new RangeObservableCollection<Day>();

        private static void OnDateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as CalendarView).UpdateDays();
        }

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public string DateFormat
        {
            get { return GetValue(DateFormatProperty) as string; }
            set { SetValue(DateFormatProperty, value); }
        }

        public Day FirstDay
        {
            get { return GetValue(FirstDayProperty) as Day; }
            set { SetValue(FirstDayProperty, value); }
        }

        public IEnumerable<EventOccurrence> AllOccurrences
        {
            get { return _AllOccurrences; }
        }

        public IEnumerable<Day> Days
        {
            get { return _Days; }
        }

        public CalendarView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
            DataContext = DesignSettings.Current.Schedule;
            // Subscribed only while loaded, so the shared schedule holds no reference to an
            // unloaded view; a schedule loaded meanwhile is shown on Loaded.
            Loaded += (s, e) => { DesignSettings.Current.Schedule.Events.CollectionChanged += Events_CollectionChanged; UpdateDays(); };
            Unloaded += (s, e) => { DesignSettings.Current.Schedule.Events.CollectionChanged -= Events_CollectionChanged; };
            // Must come after InitializeComponent, because UpdateDays reads the _Day and _Weeks
            // toggles that it creates. Date keeps the current time of day as well as the date.
            Date = DateTime.Now;
            UpdateDays();
        }

        /// <summary>
        /// Any change to the event list rebuilds the visible days and the occurrence list.
        /// </summary>
        private void Events_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateDays();
        }

        internal void UpdateDays()
        {
            // Cleared and refilled rather than replaced, so anything bound to Days keeps the same
            // collection instance.
            _Days.Clear();
            // IsChecked is a nullable bool, so == true treats null as unchecked. With neither
            // toggle checked, the month view is built.
            if (_Day.IsChecked == true)
            {
                _Days.Add(DesignSettings.Current.Schedule.GetDay(Date));
            }
            else if (_Weeks.IsChecked == true)
            {
                _Days.AddRange(DesignSettings.Current.Schedule.GetDaysByWeek(Date));
            }
            else
            {
                _Days.AddRange(DesignSettings.Current.Schedule.GetDaysByMonth(Date));
            }

            _AllOccurrences.Clear();
            // Occurrences are gathered first, so the collection gets a single AddRange instead of
            // one add per occurrence.
            List<EventOccurrence> all = new List<EventOccurrence>();
            foreach (var day in _Days)
            {
                all.AddRange(day.Events);
            }
            _AllOccurrences.AddRange(all);

            // With days shown, FirstDay is the first day that is not an EmptyDay, or null if every
            // day is one. With no days at all, a new Day carrying Date, time of day included, is
            // used.
            if (Days.Count() > 0)
            {
                FirstDay = Days.Where((Day d) => !(d is EmptyDay)).FirstOrDefault();
            }
            else
            {
                FirstDay = new Day() { Date = Date };
            }
        }

        /// <summary>
        /// Steps back one unit of the current mode. AddMonths clamps to the target month's length,
        /// so the 31st of a month lands on the last day of a shorter previous month.
        /// </summary>
        private void Prev(object sender, EventArgs e)
        {
            if (_Day.IsChecked == true)
            {
                Date = Date.AddDays(-1);
            }
            else if (_Weeks.IsChecked == true)
            {
                Date = Date.AddDays(-7);
            }
            else
            {
                Date = Date.AddMonths(-1);
            }
            UpdateDays();
        }

        /// <summary>
        /// Mirrors Prev, stepping forward by one day, seven days or one calendar month.
        /// </summary>
        private void Next(object sender, EventArgs e)
        {
            if (_Day.IsChecked == true)
            {
                Date = Date.AddDays(1);
            }
            else if (_Weeks.IsChecked == true)
            {
                Date = Date.AddDays(7);
            }
            else
            {
                Date = Date.AddMonths(1);
            }
            UpdateDays();
        }

        /// <summary>
        /// The current hour and minute are added to day.Date, with seconds dropped. For a day at
        /// midnight and a clock of 14:35, the event starts at 14:35 that day. The default command
        /// is the first configured one that is not a PagingRequest, not Command.Empty and not ad
        /// hoc; a null IsAdHoc counts as not ad hoc. It is null when no command qualifies.
        /// </summary>
        private void CreateNewEvent(Day day)
        {
            DateTime eventTime = day.Date;
            eventTime = eventTime.AddHours(DateTime.Now.Hour);
            eventTime = eventTime.AddMinutes(DateTime.Now.Minute);
            Event evt = new Event()
            {
                StartDate = eventTime,
                Command = DesignSettings.Current.Commands.Where((TALDEZA.TaldeTro.Commands.Command c) => !(c is PagingRequest) && (c != Command.Empty) && (c.IsAdHoc != true)).FirstOrDefault(),
                Name = "new event"
            };
            // The event joins the schedule only when the dialog is accepted. A cancelled dialog
            // discards it.
            if (EventEditDialog.Edit(evt, this))
            {
                DesignSettings.Current.Schedule.AddEvent(evt);
            }
        }

        /// <summary>
        /// ClickCount == 2 limits this to the second click. The event is marked handled even when
        /// the sender has no Day, so it stops bubbling either way.
        /// </summary>
        private void DayView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (sender is FrameworkElement && (sender as FrameworkElement).DataContext is Day)
                {
                    CreateNewEvent((sender as FrameworkElement).DataContext as Day);
                }
                e.Handled = true;
            }
        }

        private void _Mode_Changed(object sender, RoutedEventArgs e)
        {
            UpdateDays();
        }

        #region DataGrid commands

        /// <summary>
        /// Resolves the selected row to an Event, whether the grid lists events or occurrences. A
        /// sender that is not a grid, no selection, or any other item type gives null.
        /// </summary>
        private Event GetEvent(object sender)
        {
            if (sender is DataGrid grid)
            {
                if (grid.SelectedItem is Event)
                {
                    return grid.SelectedItem as Event;
                }
                else if (grid.SelectedItem is EventOccurrence)
                {
                    return (grid.SelectedItem as EventOccurrence).Event;
                }
            }
            return null;
        }

        /// <summary>
        /// An occurrence is looked for before an event, so a double-click on an occurrence row
        /// edits its underlying event.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // look up the visual tree until we find occurrence
            EventOccurrence occ = Util.GetDataContext<EventOccurrence>(e.OriginalSource);
            if (occ != null)
            {
                Edit(occ.Event);
                e.Handled = true;
                return;
            }

            // or event
            Event evt = Util.GetDataContext<Event>(e.OriginalSource);
            if (evt != null)
            {
                Edit(evt);
                e.Handled = true;
                return;
            }

            // A double-click that hits neither an occurrence nor an event creates an event on
            // FirstDay and is left unhandled.
            CreateNewEvent(FirstDay);
        }

        private void OccurrenceCanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                // Enabled whenever the sending grid has at least one selected row.
                e.CanExecute = grid.SelectedItems.Count > 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void OccurrenceDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                // ToArray copies the selection first, because removing events can change the
                // grid's items and selection during the loop. Each occurrence removes its whole
                // event, so two selected occurrences of one event pass that event to RemoveEvent
                // twice.
                foreach (EventOccurrence occ in grid.SelectedItems.OfType<EventOccurrence>().ToArray())
                {
                    DesignSettings.Current.Schedule.RemoveEvent(occ.Event);
                }
            }
        }

        private void EventCanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                e.CanExecute = grid.SelectedItems.Count > 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Same as OccurrenceDelete, but for grids that list Event items directly.
        /// </summary>
        private void EventDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                foreach (Event evt in grid.SelectedItems.OfType<Event>().ToArray())
                {
                    DesignSettings.Current.Schedule.RemoveEvent(evt);
                }
            }
        }

        private void AddEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is always allowed, whatever is selected.
            e.CanExecute = true;
        }

        private void AddEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateNewEvent(FirstDay);
        }

        /// <summary>
        /// The menu items of the grids target their DataGrid, so the selected row is edited.
        /// </summary>
        private void EditEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetEvent(e.OriginalSource) != null;
        }

        private void EditEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Edit(GetEvent(e.OriginalSource));
        }

        /// <summary>
        /// Opens the event in its dialog; an accepted edit is shown on the event's new days.
        /// </summary>
        private void Edit(Event evt)
        {
            // A rejected dialog leaves the view as it was. Only an accepted edit triggers the
            // rebuild.
            if (EventEditDialog.Edit(evt, this))
            {
                UpdateDays();
            }
        }

        #endregion
    }
}
