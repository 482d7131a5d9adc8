/*
 * Checks scheduled events against the month view, their recurrence text and the Schedule.xml round
 * trip. Each recurrence row pairs an Event with the MM-dd days on which GetDaysByMonth shows it
 * across the first three months. Each description row pairs an Event with the text
 * RecurrenceDescription must give. The save test checks that an event's Command link survives as
 * the same object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Scheduling;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class ScheduleTests
    {
        /// <summary>
        /// Every test day falls at 09:00 in the same year, so an occurrence is labelled by its
        /// MM-dd alone.
        /// </summary>
        static DateTime Day(int month, int day) => new DateTime(2025, month, day, 9, 0, 0);

        // 2025-01-06 is a Monday, 2025-01-07 and 2025-01-14 are the 1st and 2nd Tuesdays.
        public static TheoryData<Event, string> Recurrences => new TheoryData<Event, string>
        {
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Once }, "01-06" },
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Daily, RecurrenceCount = 3,
                RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 4 }, "01-06 01-09 01-12 01-15" },
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Daily, RecurrenceCount = 2,
                RecurrenceEnd = RecurrenceEnd.Until, RecurrenceEndDate = new DateTime(2025, 1, 12) }, "01-06 01-08 01-10 01-12" },
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Weekly, RecurrenceCount = 2,
                IsMondaySelected = true, IsWednesdaySelected = true,
                RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 5 }, "01-06 01-08 01-20 01-22 02-03" },
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Monthly, RecurrenceCount = 2,
                DayOfMonth = 15 }, "01-15 03-15" },
            { new Event { StartDate = Day(1, 14), IsAdvanced = true, Recurrence = Recurrence.Monthly, RecurrenceCount = 2,
                RecurrenceMonth = RecurrenceMonth.DayOfWeek }, "01-14 03-11" },
            { new Event { StartDate = Day(1, 14), IsAdvanced = true, Recurrence = Recurrence.Monthly,
                RecurrenceMonth = RecurrenceMonth.DayOfWeek, RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 2 }, "01-14 02-11" },
            // Simple events follow only the pattern: no start date, interval or end.
            { new Event { StartDate = Day(2, 10), Recurrence = Recurrence.Monthly, DayOfMonth = 20, RecurrenceCount = 2,
                RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 1 }, "01-20 02-20 03-20" },
        };

        /// <summary>
        /// Worked rows: a daily event every 3 days from 01-06 that ends after 4 gives 01-06, 01-09,
        /// 01-12 and 01-15. A weekly event every 2 weeks on Monday and Wednesday gives 01-06 and
        /// 01-08, skips a week, then gives 01-20, 01-22 and 02-03 for five in all. A monthly
        /// DayOfWeek event from the 2nd Tuesday, 01-14, every 2 months gives the 2nd Tuesday of
        /// month 3, 03-11.
        /// </summary>
        [Theory]
        [MemberData(nameof(Recurrences))]
        public void ShowsOccurrencesOnTheirDays(Event ev, string expected)
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            ds.Schedule.AddEvent(ev);

            // Only months 1 to 3 are viewed, so a row with no end, such as every 2 months on the
            // 15th, stops at 03-15 here.
            var days = new[] { 1, 2, 3 }.SelectMany(m => ds.Schedule.GetDaysByMonth(new DateTime(2025, m, 1)));

            // Only days carrying an occurrence whose Event is ev are kept, so no other event in
            // the schedule adds a day.
            Assert.Equal(expected, string.Join(" ", days.Where(d => d.Events.Any(o => o.Event == ev)).Select(d => d.Date.ToString("MM-dd"))));
        }

        /// <summary>
        /// The first text shows the day of month as an ordinal, 15th, and the count end. The second
        /// takes the 1st Tuesday from its start day 01-07 and shows the end date in invariant
        /// MM/dd/yyyy form. The third joins the chosen weekdays with commas.
        /// </summary>
        public static TheoryData<Event, string> Descriptions => new TheoryData<Event, string>
        {
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Monthly, RecurrenceCount = 2, DayOfMonth = 15,
                RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 3 }, "Every 2 months on the 15th day of the month, after 3 occurences" },
            { new Event { StartDate = Day(1, 7), IsAdvanced = true, Recurrence = Recurrence.Monthly, RecurrenceMonth = RecurrenceMonth.DayOfWeek,
                RecurrenceEnd = RecurrenceEnd.Until, RecurrenceEndDate = new DateTime(2025, 3, 31) }, "Monthly on the 1st Tuesday of the month, ending on 03/31/2025" },
            { new Event { StartDate = Day(1, 6), IsAdvanced = true, Recurrence = Recurrence.Weekly, RecurrenceCount = 2,
                IsMondaySelected = true, IsWednesdaySelected = true }, "Every 2 weeks on Monday, Wednesday" },
        };

        [Theory]
        [MemberData(nameof(Descriptions))]
        public void DescribesTheRecurrence(Event ev, string expected)
        {
            // Weekday names and dates are formatted in the current culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal(expected, ev.RecurrenceDescription);
        }

        [Fact]
        public async Task SavesAndParsesWithCommandLinks()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var command = new Command { Name = "Closing" };
            ds.Commands.Add(command);
            // The Close event uses the monthly DayOfWeek pattern and ends after 2, so the saved
            // XML must carry the RecurrenceMonth attribute, which is checked below as text.
            ds.Schedule.AddEvent(new Event { Name = "Close", StartDate = new DateTime(2025, 1, 14, 21, 0, 0), Command = command, IsAdvanced = true,
                Recurrence = Recurrence.Monthly, RecurrenceMonth = RecurrenceMonth.DayOfWeek, RecurrenceEnd = RecurrenceEnd.AfterN, RecurrenceEndCount = 2 });
            // A disabled event with no Command checks that a null link and IsEnabled false both
            // survive the round trip.
            ds.Schedule.AddEvent(new Event { Name = "No command", IsEnabled = false });
            var folder = TestFiles.NewDesignFolder();
            try
            {
                var file = AsyncFile.Local(folder);
                await ds.Schedule.Save(file);
                // The schedule is reset between Save and Parse, so the two events counted below
                // are the ones read back from Schedule.xml.
                ds.Schedule.Reset();

                ds.Schedule.Parse(await file.LoadXml(Schedule.FileName));

                Assert.Contains("RecurrenceMonth=\"DayOfWeek\"", File.ReadAllText(Path.Combine(folder, "settings", "Schedule.xml")));
                Assert.Equal(2, ds.Schedule.Events.Count);
                var close = ds.Schedule.Events[0];
                // Same rather than Equal: Parse must link the saved event back to the command
                // object in ds.Commands.
                Assert.Same(command, close.Command);
                Assert.Equal(("Close", new DateTime(2025, 1, 14, 21, 0, 0), true, Recurrence.Monthly, RecurrenceMonth.DayOfWeek, RecurrenceEnd.AfterN, 2),
                    (close.Name, close.StartDate, close.IsAdvanced, close.Recurrence, close.RecurrenceMonth, close.RecurrenceEnd, close.RecurrenceEndCount));
                var none = ds.Schedule.Events[1];
                Assert.Equal(("No command", false, null), (none.Name, none.IsEnabled, none.Command));
            }
            finally
            {
                // The finally block removes the design folder whether or not an assertion throws.
                Directory.Delete(folder, true);
            }
        }
    }
}
