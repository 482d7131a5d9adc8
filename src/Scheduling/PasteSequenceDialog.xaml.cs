/*
 * Pastes clipboard events as a sequence shifted in time. PasteEvents proposes a new start on the
 * target date at the earliest event's hour and minute, then shows the dialog, which binds to
 * itself. On OK it moves every event by the same offset and adds it to the schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Scheduling
{
    public partial class PasteSequenceDialog : Window
    {
        public static DependencyProperty DateProperty = DependencyProperty.Register("Date", typeof(DateTime), typeof(PasteSequenceDialog));
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public static DependencyProperty StartDateProperty = DependencyProperty.Register("StartDate", typeof(DateTime), typeof(PasteSequenceDialog));
        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        public static DependencyProperty EventsProperty = DependencyProperty.Register("Events", typeof(IEnumerable<Event>), typeof(PasteSequenceDialog));
        public IEnumerable<Event> Events
        {
            get { return GetValue(EventsProperty) as IEnumerable<Event>; }
            set { SetValue(EventsProperty, value); }
        }

        public PasteSequenceDialog()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog and makes ShowDialog return true.
        /// </summary>
        public void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            e.Handled = true;
        }

        public static void PasteEvents(DependencyObject o, DateTime date)
        {
            IEnumerable<Event> events = Event.FromClipboard();
            DateTime firstDate = date;
            // The earliest start anchors the sequence. For example, if the first copied event
            // starts at 9:15 and the user confirms 11:15 on the target day, diff is the target
            // day's 11:15 minus the original 9:15, and every event keeps its spacing relative to
            // the first.
            DateTime startTime = events.Select(ev => ev.StartDate).Min();
            firstDate = firstDate.AddHours(startTime.Hour);
            firstDate = firstDate.AddMinutes(startTime.Minute);
            var dlg = new PasteSequenceDialog()
            {
                Owner = Window.GetWindow(o),
                Date = startTime,
                StartDate = firstDate,
                Events = events.OrderBy(s => s.StartDate)
            };
            if (dlg.ShowDialog() == true)
            {
                TimeSpan diff = dlg.StartDate - startTime;
                foreach (Event ev in events)
                {
                    // Events without a command are not pasted.
                    if (ev.Command != null)
                    {
                        if (ev.Command.IsAdHoc == true)
                        {
                            // Ad-hoc commands belong to one event, so each pasted event gets its
                            // own clone, registered in DesignSettings.Current.Commands; a null
                            // clone ends the method, and events already added stay in the
                            // schedule.
                            var newEvent = ev.Command.Clone();
                            if (newEvent == null) return;
                            ev.Command = newEvent;
                            DesignSettings.Current.Commands.Add(newEvent);
                        }

                        ev.StartDate = ev.StartDate.Add(diff);

                        DesignSettings.Current.Schedule.AddEvent(ev);
                    }
                }
            }
        }
    }
}
