/*
 * A calendar date with its occurrences. EmptyDay is a marker subtype that CalendarView skips when
 * picking FirstDay.
 */
using System;
using TALDEZA.Common;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class Day
    {
        public DateTime Date { get; set; }

        private RangeObservableCollection<EventOccurrence> _Events = new RangeObservableCollection<EventOccurrence>();
        public RangeObservableCollection<EventOccurrence> Events { get { return _Events; } }
    }

    public class EmptyDay : Day { }
}
