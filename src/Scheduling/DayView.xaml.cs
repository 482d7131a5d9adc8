/*
 * Code-behind for one day's list of event occurrences. The Delete, Cut, Copy and Paste command
 * handlers act on the events behind the selected occurrences in DesignSettings.Current.Schedule.
 * Cut and Copy serialize through Event.ToClipboard, and Paste passes the day's date to
 * PasteSequenceDialog. A double-click on the day opens the editor for a new event, and the list
 * selection is cleared once keyboard focus leaves the control.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TALDEZA.TaldeTro.Commands;
using System;

namespace TALDEZA.TaldeTro.Scheduling
{
	/// <summary>
	/// Interaction logic for DayView.xaml
	/// </summary>
	public partial class DayView : UserControl
	{
		public DayView()
		{
			// The shared dictionary is merged before InitializeComponent so that StaticResource
			// lookups in the XAML can find its entries while the markup loads.
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
		}

		private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _List.SelectedItems.Count > 0;
		}

		private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The selection is copied into a list first, so the loop does not walk the live
			// SelectedItems while events are being removed from the schedule.
			foreach (EventOccurrence ev in _List.SelectedItems.OfType<EventOccurrence>().ToList())
			{
				DesignSettings.Current.Schedule.RemoveEvent(ev.Event);
			}
		}

		private void Cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _List.SelectedItems.Count > 0;
		}

		private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The events are written to the clipboard before any are removed, so the cut data
			// holds every selected event.
			Event.ToClipboard(_List.SelectedItems.OfType<EventOccurrence>().Select(x => x.Event).ToList());

			foreach (EventOccurrence ev in _List.SelectedItems.OfType<EventOccurrence>().ToList())
			{
				DesignSettings.Current.Schedule.RemoveEvent(ev.Event);
			}

			e.Handled = true;
		}

		private void Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _List.SelectedItems.Count > 0;
		}

		private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Event.ToClipboard(_List.SelectedItems.OfType<EventOccurrence>().Select(x => x.Event).ToList());
			e.Handled = true;
		}

		private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Event.InClipboard();
		}

		private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			PasteSequenceDialog.PasteEvents(this, (DataContext as Day).Date); 
		}

		private void _List_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!IsKeyboardFocusWithin)
			{
				// The selection is cleared only when focus has left the whole control, not when it
				// moves to another element inside it.
				_List.SelectedIndex = -1;
			}
		}

		private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Focus();

			if (e.ClickCount == 2)
			{
				if (sender is FrameworkElement && (sender as FrameworkElement).DataContext is Day)
				{
					DateTime date = ((sender as FrameworkElement).DataContext as Day).Date;
					// The new event takes the clicked day's date plus the current clock hour and
					// minute. For example, a double-click at 14:35 gives that day at 14:35, with
					// seconds left at zero.
					date = date.AddHours(DateTime.Now.Hour);
					date = date.AddMinutes(DateTime.Now.Minute);

					// Get the first Command in design settings that is not paging.
					// Also we want this command to not be an AdHoc Command
					Event ev = new Event()
					{
						StartDate = date,
						Command = DesignSettings.Current.Commands.FirstOrDefault(c => !(c is PagingRequest) && c != Command.Empty && c.IsAdHoc != true),
						Name = "New Event"
					};

					if (EventEditDialog.Edit(ev, this))
					{
						DesignSettings.Current.Schedule.AddEvent(ev);
						// Prevents updating the dayview, if it is something else like the design home screen.
						CalendarView cv = Util.GetParent<CalendarView>(this);
						if (cv != null)
						{
							DesignSettings.Current.Schedule.UpdateOccurrences(cv.Days);
						}
					}
				}
			}
			// Every left press is marked handled, single clicks included, after the control has
			// taken focus.
			e.Handled = true;
		}
	}
}
