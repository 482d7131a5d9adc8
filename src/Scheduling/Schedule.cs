/*
 * Holds the schedule's events and expands them into per-day occurrence lists for day, week and
 * month views. GetDay, GetDaysByWeek and GetDaysByMonth build Day objects and pass them to
 * UpdateOccurrences, which tests every event against each date and fills the day in start-time
 * order. A CollectionWatcher marks DesignSettings.Current dirty when the event collection changes.
 * Save and Parse move the events to and from XML under a Schedule root element.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Threading.Tasks;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class Schedule
    {
        ObservableCollection<Event> _Events = new ObservableCollection<Event>();
        CollectionWatcher<Event> _Watcher;

        public static string FileName => "/settings/Schedule";

        public Schedule()
        {
            _Watcher = new CollectionWatcher<Event>(_Events);
            _Watcher.CollectionChanged += _Watcher_CollectionChanged;
        }

        void _Watcher_CollectionChanged()
        {
            DesignSettings.Current.IsDirty = true;
        }

        public void Reset()
        {
            _Events.Clear();
        }

        public Day GetDay(DateTime date)
        {
            // The time of day is dropped so date comparisons in UpdateOccurrences match whole
            // days.
            var day = new Day() { Date = new DateTime(date.Year, date.Month, date.Day) };
            UpdateOccurrences(day);
            return day;
        }

        public IEnumerable<Day> GetDaysByWeek(DateTime date)
        {
            // Steps back to the Sunday of the week, since DayOfWeek counts Sunday as 0; for a
            // Wednesday that is 3 days back. The time part is stripped next.
            date = date.AddDays(-(int)date.DayOfWeek);
            date = new DateTime(date.Year, date.Month, date.Day);

            var days = new List<Day>();
            for (int i = 0; i < 7; i++)
            {
                days.Add(new Day() { Date = date });
                date = date.AddDays(1);
            }

            UpdateOccurrences(days);
            return days;
        }

        public IEnumerable<Day> GetDaysByMonth(DateTime date)
        {
            date = new DateTime(date.Year, date.Month, 1);
            List<Day> days = new List<Day>();

            int numDays = DateTime.DaysInMonth(date.Year, date.Month);
            // Pads the grid with EmptyDay entries for each weekday before the 1st, so a month
            // starting on Wednesday gets three blanks; UpdateOccurrences leaves them without
            // events.
            for (DayOfWeek i = DayOfWeek.Sunday; i < date.DayOfWeek; i++)
            {
                days.Add((Day)new EmptyDay());
            }

            for (int i = 0; i < numDays; i++)
            {
                days.Add(new Day() { Date = date });
                date = date.AddDays(1);
            }

            UpdateOccurrences(days);
            return days;
        }

        public ObservableCollection<Event> Events => _Events;

        public void AddEvent(Event e)
        {
            Events.Add(e);
        }

        public void RemoveEvent(Event e)
        {
            Events.Remove(e);
        }

        public void UpdateOccurrences(IEnumerable<Day> days)
        {
            foreach (Day day in days)
            {
                UpdateOccurrences(day);
            }
        }

        /// <summary>
        /// Rebuilds day.Events from scratch. Simple events match by kind alone: Once on its date,
        /// Daily always, Weekly on selected weekdays and Monthly on DayOfMonth. Advanced events
        /// also honour the start date, the interval RecurrenceCount and the end rule. For them,
        /// count is worked out per kind and compared with RecurrenceEndCount under AfterN.
        /// </summary>
        public void UpdateOccurrences(Day day)
        {
            var dayDate = new DateTime(day.Date.Year, day.Date.Month, day.Date.Day);
            day.Events.Clear();

            // if the day is an empty day whatever we found goes away
            if (day is EmptyDay)
                return;

            // The comparer never reports equality, so events that share a start time are all
            // added, and the list still sorts by time of day.
            SortedList<TimeSpan, EventOccurrence> list = new SortedList<TimeSpan, EventOccurrence>(new TimeSpanComparer());
            foreach (Event schedEvent in _Events)
            {
                var normalEventDate = schedEvent.NormalizedStartDate;
                if (!schedEvent.IsAdvanced)
                {
                    // add happening days that would occur on this day of the month
                    if ((schedEvent.Recurrence != Recurrence.Daily) &&
                        (schedEvent.Recurrence != Recurrence.Once || normalEventDate != day.Date) &&
                        (schedEvent.Recurrence != Recurrence.Weekly || !schedEvent.IsDayOfWeekSelected(day.Date.DayOfWeek)) &&
                        (schedEvent.Recurrence != Recurrence.Monthly || schedEvent.DayOfMonth != day.Date.Day))
                        continue;

                    list.Add(schedEvent.StartDate.TimeOfDay, new EventOccurrence() { Event = schedEvent, Day = dayDate });
                }
                else
                {
                    // if the event start date is in the future, forget it
                    if (normalEventDate > day.Date)
                        continue;

                    if (schedEvent.Recurrence == Recurrence.Once)
                    {
                        if (normalEventDate == day.Date)
                            list.Add(schedEvent.StartDate.TimeOfDay, new EventOccurrence() { Event = schedEvent, Day = dayDate });

                        continue;
                    }

                    // An Until end excludes days after RecurrenceEndDate; the end date itself
                    // still matches.
                    if (schedEvent.RecurrenceEnd == RecurrenceEnd.Until &&
                        schedEvent.RecurrenceEndDate < day.Date)
                        continue;

                    TimeSpan diff = day.Date - schedEvent.NormalizedStartDate;
                    int spanDays = diff.Days;
                    int count = 0;
                    if (schedEvent.Recurrence == Recurrence.Weekly)
                    {
                        if (!schedEvent.IsDayOfWeekSelected(day.Date.DayOfWeek))
                            continue;

                        // For weekly events, spanDays becomes whole weeks, and count starts as the
                        // occurrences in the weeks already passed, divided by the interval. The
                        // loop then adds the selected weekdays from the start's weekday up to, but
                        // not including, this day's weekday. For example, take a Monday start with
                        // DayOfWeekCount 3 and an interval of 1: a Wednesday 16 days later gives 2
                        // weeks and count 6, then Monday, if selected, adds 1 to make 7.
                        spanDays = diff.Days / 7;
                        count = spanDays * schedEvent.DayOfWeekCount;
                        DayOfWeek tempDay = schedEvent.StartDate.DayOfWeek;
                        count /= schedEvent.RecurrenceCount;
                        if ((spanDays % schedEvent.RecurrenceCount) != 0)
                            continue;
                        while (tempDay != day.Date.DayOfWeek)
                        {
                            if (schedEvent.IsDayOfWeekSelected(tempDay))
                                count++;

                            // Saturday wraps to Sunday, since DayOfWeek has no value past
                            // Saturday.
                            tempDay = tempDay == DayOfWeek.Saturday
                                ? DayOfWeek.Sunday
                                : tempDay + 1;
                        }
                    }
                    else if (schedEvent.Recurrence == Recurrence.Monthly)
                    {
                        // For monthly events, spanDays becomes a difference in months: a start in
                        // March and a day in July of the next year give 12 + 7 - 3 = 16.
                        spanDays = (day.Date.Year - schedEvent.StartDate.Year) * 12 + day.Date.Month - schedEvent.StartDate.Month;
                        count = spanDays / schedEvent.RecurrenceCount;
                        if (schedEvent.RecurrenceMonth == RecurrenceMonth.DayOfMonth)
                        {
                            if (day.Date.Day != schedEvent.DayOfMonth)
                                continue;
                        }
                        else
                        {
                            // By-weekday mode needs the same seven-day block of the month and the
                            // same weekday. Day 15 falls in block (15-1)/7 = 2, so a start on the
                            // 16th, also in block 2, matches it only if the weekdays agree.
                            int dateWeek = (day.Date.Day - 1) / 7;
                            int schedWeek = (schedEvent.StartDate.Day - 1) / 7;
                            if (dateWeek != schedWeek)
                                continue;

                            if (day.Date.DayOfWeek != schedEvent.StartDate.DayOfWeek)
                                continue;
                        }
                    }
                    else if (schedEvent.Recurrence == Recurrence.Daily)
                    {
                        // With an interval of 3, a day 9 days after the start gives count 3 and
                        // passes the divisibility test. Under AfterN with RecurrenceEndCount 3 it
                        // is dropped, leaving days 0, 3 and 6.
                        count = spanDays / schedEvent.RecurrenceCount;
                    }

                    // if the time diff is divisable by the recurrence info add it to the day
                    if (spanDays % schedEvent.RecurrenceCount == 0)
                    {
                        if (schedEvent.RecurrenceEnd != RecurrenceEnd.AfterN ||
                            count < schedEvent.RecurrenceEndCount)
                            list.Add(schedEvent.StartDate.TimeOfDay, new EventOccurrence() { Event = schedEvent, Day = dayDate });
                    }
                }
            }

            // Values come out in ascending time of day.
            day.Events.AddRange(list.Values);
        }

        public class TimeSpanComparer : IComparer<TimeSpan>
        {
            public int Compare(TimeSpan x, TimeSpan y)
            {
                int comp = x.CompareTo(y);
                if (comp != 0)
                    return comp;
                return 1;
            }
        }

        /// <summary>
        /// The writer is disposed before saving, so its output is flushed into the stream; the file
        /// name is lowercased when asyncFile.IsReflect is set.
        /// </summary>
        public async Task Save(AsyncFile asyncFile)
        {
            using (var ms = new MemoryStream())
            {
                using (var xwr = XmlWriter.Create(ms, new XmlWriterSettings() { Indent = true }))
                {
                    xwr.WriteStartElement("Schedule");
                    Event.SaveEvents(xwr, _Events);
                    xwr.WriteEndElement();
                }

                await asyncFile.Save(ms, asyncFile.IsReflect ? FileName.ToLower() : FileName, ".xml");
            }
        }

        /// <summary>
        /// Replaces all events with those read from Event elements under the Schedule root; because
        /// the list is cleared first, a missing or empty Schedule element leaves it empty.
        /// </summary>
        public void Parse(XmlDocument dom)
        {
            _Events.Clear();
            Event.ReadEvents(dom.SelectNodes("Schedule/Event").OfType<XmlElement>(), _Events);
        }
    }
}
