using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace TALDEZA.TaldeTro
{
	public class FixedListBox : ListBox
	{
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new FixedListBoxItem();
		}

		// When the item is selected, but the cursor
		// gets moved off any item and released, the item
		// should still be selected. So, handle the 
		// exceptions. When the item is selected and super
		// enters the mouse, set flag to not re-select
		// and so the mouse up will not deselect.
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (this.SelectionMode == SelectionMode.Extended ||
				this.SelectionMode == SelectionMode.Multiple)
			{
				this.SelectedItems.Clear();
			}
			else
			{
				this.SelectedItem = null;
			}
			// Calls base OnMouseDown, not OnMouseLeftButtonDown.
			base.OnMouseDown(e);
		}
	}

	class FixedListBoxItem : ListBoxItem
	{

		private bool IsControlDown
		{
			get
			{
				return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
			}
		}

		private bool _IsSelected = false;

		/// <summary>
		/// A click on an unselected item selects it at once and marks the press, so the matching
		/// mouse-up is skipped. A plain click on a selected item does nothing on press so a drag
		/// keeps the selection; with Ctrl held, it toggles.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			_IsSelected = false;
			if (!IsSelected)
			{
				base.OnMouseLeftButtonDown(e);
				_IsSelected = true;
			}
			else if (IsControlDown)
			{
				base.OnMouseLeftButtonDown(e);
				_IsSelected = false;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Passes mouse-up to the base only when the press did not just select the item; the flag
		/// is reset either way.
		/// </summary>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!_IsSelected)
			{
				base.OnMouseLeftButtonUp(e);
			}
			_IsSelected = false;
			e.Handled = true;
		}
	}

}
