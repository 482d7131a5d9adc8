/*
 * Code-behind for the control showing one event occurrence. A double-click opens EventEditDialog
 * on the occurrence's underlying Event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALDEZA.TaldeTro.Scheduling
{
	public partial class EventControl : UserControl
	{
		public EventControl()
		{
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
		}

		private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2)
			{
				EventOccurrence occurance = DataContext as EventOccurrence;
				if (occurance != null)
				{
					// An enclosing calendar shows the edited event on its new days.
					if (EventEditDialog.Edit(occurance.Event, this))
					{
						Util.GetParent<CalendarView>(this)?.UpdateDays();
					}
					// The click is marked handled only when the DataContext is an occurrence, so
					// other double-clicks keep routing.
					e.Handled = true;
				}
			}
		}
	}
}
