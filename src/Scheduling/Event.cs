/*
 * Models one scheduled event: a name, a start time, the Command to run, optional periodic
 * repetition, and a recurrence rule with its interval, end condition, weekday flags and day of
 * month. Every setter raises PropertyChanged only when the value actually changes. Setters also
 * raise the names of derived text such as RecurrenceDescription, so bound labels refresh. Events
 * are persisted by reflection: SaveEvents writes each property as an XML attribute, storing the
 * Command by its Guid, and ReadEvents parses those attributes back, resolving commands against
 * DesignSettings.Current.Commands. The clipboard methods wrap that format in an Events root under
 * one fixed key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Reflection;
using TALDEZA.TaldeTro.Commands;
using System.Xml.Serialization;
using System.Xml.Schema;
using TALDEZA.Common;
using System.Linq;
using System.Text;
using System.Windows;

namespace TALDEZA.TaldeTro.Scheduling
{
	public class Event : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string prop)
		{
			if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(prop)); }
		}

		/// <summary>
		/// Defaults for a new event: start and end dates at the current minute, a ten-minute
		/// period, interval and end counts of 1, and day 1 of the month.
		/// </summary>
		private bool _IsEnabled = true;
		private string _Name;
		private DateTime _StartDate = NowWithoutMs;
		private Command _Command;
		private bool _IsPeriodic;
		private DateTime _PeriodicEndDate = NowWithoutMs;
		private TimeSpan _PeriodicTimeSpan = new TimeSpan(0, 10, 0);
		private Recurrence _Recurrence;
		private int _RecurrenceCount = 1;
		private RecurrenceEnd _RecurrenceEnd;
		private int _RecurrenceEndCount = 1;
		private DateTime _RecurrenceEndDate = NowWithoutMs;
		private RecurrenceMonth _RecurrenceMonth;
		private int _DayOfMonth = 1;
		private bool _IsAdvanced;

		private bool _IsSundaySelected;
		private bool _IsMondaySelected;
		private bool _IsTuesdaySelected;
		private bool _IsWednesdaySelected;
		private bool _IsThursdaySelected;
		private bool _IsFridaySelected;
		private bool _IsSaturdaySelected;

		public bool IsAdvanced
		{
			get { return _IsAdvanced; }
			set
			{
				if (_IsAdvanced != value)
				{
					_IsAdvanced = value;
					OnPropertyChanged("IsAdvanced");
					// RecurrenceDescription switches between its short and detailed wording on
					// this flag, so it is raised as well.
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsValid
		{
			get
			{
				// An event is valid only while its command is set and still present in the current
				// design's command list. A command that was removed from the design makes the
				// event invalid.
				return Command != null && DesignSettings.Current.Commands.Contains(Command);
			}
		}

		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set
			{
				if (_IsEnabled != value)
				{
					_IsEnabled = value;
					OnPropertyChanged("IsEnabled");
				}
			}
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

		public DateTime StartDate
		{
			get { return _StartDate; }
			set
			{
				if (_StartDate != value)
				{
					_StartDate = value;
					OnPropertyChanged("StartDate");
					// The weekday label and the description are built from StartDate, so they
					// are raised with it.
					OnPropertyChanged("RecurrenceDayOfWeekLabel");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public Command Command
		{
			get { return _Command; }
			set
			{
				if (_Command != value)
				{
					_Command = value;
					OnPropertyChanged("Command");
					// IsValid is derived from Command, so it is raised here for bindings.
					OnPropertyChanged("IsValid");
				}
			}
		}

		public DateTime NormalizedStartDate
		{
			get
			{
				// Keeps only the date of the start, at midnight. The time of day is dropped.
				return new DateTime(_StartDate.Year, _StartDate.Month, _StartDate.Day);
			}
		}

		public bool IsPeriodic
		{
			get { return _IsPeriodic; }
			set
			{
				if (_IsPeriodic != value)
				{
					_IsPeriodic = value;
					OnPropertyChanged("IsPeriodic");
				}
			}
		}

		public DateTime PeriodicEndDate
		{
			get { return _PeriodicEndDate; }
			set
			{
				if (_PeriodicEndDate != value)
				{
					_PeriodicEndDate = value;
					OnPropertyChanged("PeriodicEndDate");
				}
			}
		}

		public TimeSpan PeriodicTimeSpan
		{
			get { return _PeriodicTimeSpan; }
			set
			{
				if (_PeriodicTimeSpan != value)
				{
					_PeriodicTimeSpan = value;
					OnPropertyChanged("PeriodicTimeSpan");
				}
			}
		}

		private string DaysString
		{
			get
			{
				// If no days are selected we will use monday - The computer AND the design settings needs to have something selected for the operation to execute
				if (IsSundaySelected == false && IsMondaySelected == false && IsTuesdaySelected == false && IsWednesdaySelected == false &&
					IsThursdaySelected == false && IsFridaySelected == false && IsSaturdaySelected == false)
				{
					return "Monday";
				}
				else if (IsSundaySelected == true && IsMondaySelected == true && IsTuesdaySelected == true && IsWednesdaySelected == true &&
					IsThursdaySelected == true && IsFridaySelected == true && IsSaturdaySelected == true)
				{
					return "all days";
				}
				else
				{
					// Days are listed from Sunday to Saturday, each followed by ", ". For example,
					// Monday and Friday build "Monday, Friday, ", which is trimmed below to
					// "Monday, Friday".
					StringBuilder dayString = new StringBuilder();

					if (IsSundaySelected)
					{
						dayString.AppendFormat("Sunday, ");
					}
					if (IsMondaySelected)
					{
						dayString.AppendFormat("Monday, ");
					}
					if (IsTuesdaySelected)
					{
						dayString.AppendFormat("Tuesday, ");
					}
					if (IsWednesdaySelected)
					{
						dayString.AppendFormat("Wednesday, ");
					}
					if (IsThursdaySelected)
					{
						dayString.AppendFormat("Thursday, ");
					}
					if (IsFridaySelected)
					{
						dayString.AppendFormat("Friday, ");
					}
					if (IsSaturdaySelected)
					{
						dayString.AppendFormat("Saturday, ");
					}
					// Get rid of the last comma and space since its not needed at the end
					dayString.Remove(dayString.Length - 2, 2);
					return dayString.ToString();
				}
			}
		}

		public string RecurrenceDescription
		{
			get
			{
				StringBuilder recString = new StringBuilder();

				// In simple mode each known Recurrence returns a one-line text at once. Any other
				// value falls through to the detailed wording below.
				if (IsAdvanced == false)
				{
					switch (Recurrence)
					{
						case Recurrence.Once:
							{
								return string.Format("Once on {0:g}", StartDate);
							}
						case Recurrence.Daily:
							{
								return string.Format("Every day at {0:t}", StartDate);
							}
						case Recurrence.Weekly:
							{
								return string.Format("Every week at {0:t} on {1}", StartDate, DaysString);
							}
						case Recurrence.Monthly:
							{
								return string.Format("Every month at {0:t} on the {1} day", StartDate, GetNumberString(DayOfMonth));
							}
						default:
							break;
					}
				}
				// Detailed mode builds the interval text and then the end clause. For example,
				// Weekly with count 2, Monday and Friday, and RecurrenceEnd.Until gives "Every 2
				// weeks on Monday, Friday, ending on" followed by the short end date.
				if (Recurrence == Recurrence.Daily)
				{
					if (RecurrenceCount == 1)
					{
						recString.Append("Daily");
					}
					else
					{
						recString.AppendFormat("Every {0} days", RecurrenceCount);
					}
				}
				else if (Recurrence == Recurrence.Weekly)
				{
					if (RecurrenceCount == 1)
					{
						recString.Append("Weekly on ");
					}
					else
					{
						recString.AppendFormat("Every {0} weeks on ", RecurrenceCount);
					}
					recString.Append(DaysString);
				}
				else if (Recurrence == Recurrence.Monthly)
				{
					if (RecurrenceCount == 1)
					{
						recString.Append("Monthly ");
					}
					else
					{
						recString.AppendFormat("Every {0} months ", RecurrenceCount);
					}
					// Monthly rules name either a fixed day number or the weekday-of-week position
					// taken from StartDate.
					if (RecurrenceMonth == TaldeTro.Scheduling.RecurrenceMonth.DayOfMonth)
					{
						recString.Append(RecurrenceDayOfMonthLabel);
					}
					else
					{
						recString.Append(RecurrenceDayOfWeekLabel);
					}
				}

				if (RecurrenceEnd == RecurrenceEnd.AfterN)
				{
					recString.AppendFormat(", after {0} occurences", RecurrenceEndCount);
				}
				else if (RecurrenceEnd == RecurrenceEnd.Until)
				{
					recString.AppendFormat(", ending on {0:d}", RecurrenceEndDate);
				}

				return recString.ToString();
			}
		}

		public Recurrence Recurrence
		{
			get { return _Recurrence; }
			set
			{
				if (_Recurrence != value)
				{
					_Recurrence = value;
					OnPropertyChanged("Recurrence");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public int RecurrenceCount
		{
			get { return _RecurrenceCount; }
			set
			{
				if (_RecurrenceCount != value)
				{
					_RecurrenceCount = value;
					OnPropertyChanged("RecurrenceCount");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		// Milliseconds aren't in Versa Design so it causes all sorts of file comparison issues, just replace it with 0.
		private static DateTime NowWithoutMs
		{
			get
			{
				DateTime now = DateTime.Now;
				// Seconds are zeroed along with milliseconds. For example, 09:41:37.250 becomes
				// 09:41:00.
				return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
			}
		}

		public RecurrenceEnd RecurrenceEnd
		{
			get { return _RecurrenceEnd; }
			set
			{
				if (_RecurrenceEnd != value)
				{
					_RecurrenceEnd = value;
					OnPropertyChanged("RecurrenceEnd");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public int RecurrenceEndCount
		{
			get { return _RecurrenceEndCount; }
			set
			{
				if (_RecurrenceEndCount != value)
				{
					_RecurrenceEndCount = value;
					OnPropertyChanged("RecurrenceEndCount");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public DateTime RecurrenceEndDate
		{
			get { return _RecurrenceEndDate; }
			set
			{
				if (_RecurrenceEndDate != value)
				{
					_RecurrenceEndDate = value;
					OnPropertyChanged("RecurrenceEndDate");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public RecurrenceMonth RecurrenceMonth
		{
			get { return _RecurrenceMonth; }
			set
			{
				if (_RecurrenceMonth != value)
				{
					_RecurrenceMonth = value;
					OnPropertyChanged("RecurrenceMonth");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public int DayOfMonth
		{
			get { return _DayOfMonth; }
			set
			{
				if (DayOfMonth != value)
				{
					_DayOfMonth = value;
					OnPropertyChanged("DayOfMonth");
					OnPropertyChanged("RecurrenceDayOfMonthLabel");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		/// <summary>
		/// Picks the English ordinal suffix from the last digit, with 11, 12 and 13 taking "th".
		/// For example, 1 gives "1st", 22 gives "22nd", 12 gives "12th" and 4 gives "4th".
		/// </summary>
		public static string GetNumberString(int num)
		{
			if ((num % 10) == 1 && num != 11)
			{
				return string.Format("{0}st", num);
			}
			else if ((num % 10) == 2 && num != 12)
			{
				return string.Format("{0}nd", num);
			}
			else if ((num % 10) == 3 && num != 13)
			{
				return string.Format("{0}rd", num);
			}
			else
			{
				return string.Format("{0}th", num);
			}

		}

		public string RecurrenceDayOfMonthLabel
		{
			get
			{
				return string.Format("on the {0} day of the month", GetNumberString(DayOfMonth));
			}
		}

		public string RecurrenceDayOfWeekLabel
		{
			get
			{
				// Week of the month as the expansion counts it: days 1 to 7 give "1st", day 14
				// gives "2nd". The weekday name comes from the current culture.
				return string.Format("on the {0} {1} of the month", GetNumberString((StartDate.Day - 1) / 7 + 1), StartDate.ToString("dddd"));
			}
		}

		public int DayOfWeekCount
		{
			get
			{
				// Counts the selected weekdays. The result is never below 1, because an empty
				// selection stands for Monday alone.
				int dawCount = 0;
				if (IsMondaySelected == true)
				{
					dawCount += 1;
				}
				if (IsTuesdaySelected == true)
				{
					dawCount += 1;
				}
				if (IsWednesdaySelected == true)
				{
					dawCount += 1;
				}
				if (IsThursdaySelected == true)
				{
					dawCount += 1;
				}
				if (IsFridaySelected == true)
				{
					dawCount += 1;
				}
				if (IsSaturdaySelected == true)
				{
					dawCount += 1;
				}
				if (IsSundaySelected == true)
				{
					dawCount += 1;
				}
				if (dawCount == 0)
				{
					dawCount = 1;
				}

				return dawCount;
			}
		}

		public bool IsDayOfWeekSelected(DayOfWeek daw)
		{
			if (!IsMondaySelected && !IsTuesdaySelected && !IsWednesdaySelected && !IsThursdaySelected && !IsFridaySelected && !IsSaturdaySelected && !IsSundaySelected)
			{
				// With nothing selected, only Monday matches, as in DaysString.
				return daw == DayOfWeek.Monday;
			}
			if (daw == DayOfWeek.Monday && IsMondaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Tuesday && IsTuesdaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Wednesday && IsWednesdaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Thursday && IsThursdaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Friday && IsFridaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Saturday && IsSaturdaySelected)
			{
				return true;
			}
			if (daw == DayOfWeek.Sunday && IsSundaySelected)
			{
				return true;
			}

			return false;
		}

		public bool IsSundaySelected
		{
			get { return _IsSundaySelected; }
			set
			{
				if (_IsSundaySelected != value)
				{
					_IsSundaySelected = value;
					OnPropertyChanged("IsSundaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsMondaySelected
		{
			get { return _IsMondaySelected; }
			set
			{
				if (_IsMondaySelected != value)
				{
					_IsMondaySelected = value;
					OnPropertyChanged("IsMondaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsTuesdaySelected
		{
			get { return _IsTuesdaySelected; }
			set
			{
				if (_IsTuesdaySelected != value)
				{
					_IsTuesdaySelected = value;
					OnPropertyChanged("IsTuesdaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsWednesdaySelected
		{
			get { return _IsWednesdaySelected; }
			set
			{
				if (_IsWednesdaySelected != value)
				{
					_IsWednesdaySelected = value;
					OnPropertyChanged("IsWednesdaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsThursdaySelected
		{
			get { return _IsThursdaySelected; }
			set
			{
				if (_IsThursdaySelected != value)
				{
					_IsThursdaySelected = value;
					OnPropertyChanged("IsThursdaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsFridaySelected
		{
			get { return _IsFridaySelected; }
			set
			{
				if (_IsFridaySelected != value)
				{
					_IsFridaySelected = value;
					OnPropertyChanged("IsFridaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public bool IsSaturdaySelected
		{
			get { return _IsSaturdaySelected; }
			set
			{
				if (_IsSaturdaySelected != value)
				{
					_IsSaturdaySelected = value;
					OnPropertyChanged("IsSaturdaySelected");
					OnPropertyChanged("RecurrenceDescription");
				}
			}
		}

		public void CopyPropertysFrom(Event other)
		{
			// Each property that PropertyUtil.GetProperties yields is read from other and assigned
			// through its setter, so change notifications fire for every copied value. Command is
			// a reference type, so the copy shares the same Command object.
			foreach (PropertyInfo property in PropertyUtil.GetProperties(this))
			{
				property.SetValue(this, property.GetValue(other, null), null);
			}
			
		}

		public Event Clone()
		{
			// The new event starts with its field defaults. Only the properties copied by
			// CopyPropertysFrom are overwritten.
			Event e = new Event();
			e.CopyPropertysFrom(this);
			return e;
		}


		public static void SaveEvents(XmlWriter writer, IEnumerable<Event> events)
		{
			foreach (Event e in events)
			{
				writer.WriteStartElement("Event");
				foreach (PropertyInfo pi in PropertyUtil.GetProperties(e))
				{
					// Commands are stored by their Guid instead of their value. An event without a
					// command gets no Command attribute, and ReadEvents then leaves Command null.
					if (pi.PropertyType != typeof(Command))
					{
						writer.WriteStartAttribute(pi.Name);
						if (pi.PropertyType.IsEnum)
						{
							// Enums are written as their names, which Enum.Parse reads back in
							// ReadEvents.
							writer.WriteValue(pi.GetValue(e, null).ToString());
						}
						else if (pi.PropertyType == typeof(TimeSpan))
						{
							// TimeSpan is written with ToString. The default ten minutes gives
							// "00:10:00", which TimeSpan.TryParse accepts on read.
							writer.WriteString(pi.GetValue(e, null).ToString());
						}
						else
						{
							writer.WriteValue(pi.GetValue(e, null));
						}
						writer.WriteEndAttribute();
					}
					else
					{
						Command cmd = pi.GetValue(e, null) as Command;
						if (cmd != null)
						{
							writer.WriteStartAttribute(pi.Name);
							writer.WriteValue(cmd.Guid);
							writer.WriteEndAttribute();
						}
					}
				}
				writer.WriteEndElement();
			}
		}

		public static void ReadEvents(IEnumerable<XmlElement> elEvs, ICollection<Event> events)
		{
			foreach (XmlElement elEv in elEvs)
			{
				Event e = new Event();
				Type t = e.GetType();
				foreach (XmlAttribute attr in elEv.Attributes.OfType<XmlAttribute>())
				{
					// Attributes that match no public property on Event are ignored.
					PropertyInfo pi = t.GetProperty(attr.Name);
					if (pi != null)
					{
						if (pi.PropertyType.IsEnum)
						{
							// Enum, DateTime, bool, int and double values are parsed strictly, so
							// a malformed value throws and stops the read. TimeSpan uses TryParse,
							// which keeps the default when the value cannot be parsed.
							pi.SetValue(e, Enum.Parse(pi.PropertyType, attr.Value), null);
						}
						else if (pi.PropertyType == typeof(TimeSpan))
						{
							TimeSpan ts;

							if (TimeSpan.TryParse(attr.Value, out ts))
							{
								pi.SetValue(e, ts, null);
							}
						}
						else if (pi.PropertyType == typeof(DateTime))
						{
							pi.SetValue(e, DateTime.Parse(attr.Value), null);
						}
						else if (pi.PropertyType == typeof(bool))
						{
							pi.SetValue(e, bool.Parse(attr.Value), null);
						}
						else if (pi.PropertyType == typeof(int))
						{
							pi.SetValue(e, int.Parse(attr.Value), null);
						}
						else if (pi.PropertyType == typeof(double))
						{
							pi.SetValue(e, double.Parse(attr.Value), null);
						}
						else if (pi.PropertyType == typeof(string))
						{
							pi.SetValue(e, attr.Value, null);
						}
						else if (pi.PropertyType == typeof(Command))
						{
							// The command is looked up by Guid in the current design. If no
							// command matches, Command stays null and IsValid reports false.
							var cmd = DesignSettings.Current.Commands.FirstOrDefault(c => c.Guid == attr.Value);
							if (cmd != null)
							{
								pi.SetValue(e, cmd, null);
							}
						}
					}
				}
				events.Add(e);
			}
		}

		/// <summary>
		/// One clipboard format name shared by ToClipboard, InClipboard and FromClipboard.
		/// </summary>
		private static string EventSequenceKey = "TALDEZA.Administrator.EventSequence";

		public static void ToClipboard(IEnumerable<Event> events) 
		{
			StringBuilder sb = new StringBuilder();

			using (XmlWriter writer = XmlWriter.Create(sb))
			{
				// The Events root element matches the "Events/Event" path that FromClipboard
				// selects.
				writer.WriteStartElement("Events");
				SaveEvents(writer, events);
				writer.WriteEndElement();
			}

			TALDEZA.Common.Clipboard.SetData(EventSequenceKey, sb.ToString(), false);
		}

		public static bool InClipboard()
		{
			return TALDEZA.Common.Clipboard.GetDataPresent(EventSequenceKey);
		}

		public static IEnumerable<Event> FromClipboard()
		{
			List<Event> newEvents = new List<Event>();

			string str = TALDEZA.Common.Clipboard.GetData<string>(EventSequenceKey);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(str);
			ReadEvents(doc.SelectNodes("Events/Event").OfType<XmlElement>(), newEvents);

			return newEvents;
		}
	}
}
