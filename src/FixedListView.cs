/*
 * Provides a ListView that sorts when a GridView column header is clicked, plus item containers
 * with adjusted mouse selection. A header click picks a direction from the last clicked header and
 * sets a CustomSort on the default ListCollectionView. CustomSort reads the named property from
 * each item through PropertyUtil and compares the values. The property name is the column's
 * SortField, or else its header text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TALDEZA.TaldeTro
{
	class CustomSort : IComparer
	{
		public string Property { get; set; }
		public ListSortDirection Direction { get; set; }
		public int Compare(object x, object y)
		{
			int result = 0;
			IComparable leftSide = PropertyUtil.Get<IComparable>(x, Property);
			IComparable rightSide = PropertyUtil.Get<IComparable>(y, Property);

			// Reference comparison: true when both are null or are the same object; equal values
			// held in distinct objects go on to the branches below.
			if (leftSide == rightSide)
			{
				result = 0;
			}
			else if (leftSide is string && rightSide is string)
			{
				result = Util.StrCmpLogicalW(leftSide as string, rightSide as string);
			}
			else if (leftSide != null)
			{
				// A value against null gives 1 and null against a value gives -1, so nulls sort
				// first ascending and last descending.
				if (rightSide != null)
					result = leftSide.CompareTo(rightSide);
				else
					result = 1;
			}
			else
			{
				result = -1;
			}

			// A negative ascending result, e.g. for 3 against 5, becomes positive here, which puts
			// 5 first.
			if (Direction == ListSortDirection.Descending)
				return -result;
			else
				return result;
		}
	}

	public class FixedListView : ListView
	{
		public static DependencyProperty IsSortingEnabledProperty =
			DependencyProperty.RegisterAttached("IsSortingEnabled", typeof(bool), typeof(FixedListView),
			new PropertyMetadata((bool)true));
		public bool IsSortingEnabled
		{
			get { return (bool)this.GetValue(FixedListView.IsSortingEnabledProperty); }
			set { this.SetValue(FixedListView.IsSortingEnabledProperty, value); }
		}

		public static DependencyProperty SortFieldProperty =
			DependencyProperty.RegisterAttached("SortField", typeof(string), typeof(FixedListView));

		public static string GetSortField(DependencyObject d)
		{
			return d.GetValue(FixedListView.SortFieldProperty) as string;
		}
		public static void SetSortField(DependencyObject d, string value)
		{
			d.SetValue(FixedListView.SortFieldProperty, value);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new FixedListViewItem();
		}

		// When the item is selected, but the cursor
		// gets moved off any item and released, the item
		// should still be selected. So, handle the 
		// exceptions. When the item is selected and super
		// enters the mouse, set flag to not re-select
		// and so the mouse up will not deselect.
		protected override void OnMouseDown(MouseButtonEventArgs e)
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
			base.OnMouseDown(e);
		}

		public FixedListView()
		{
			// Column headers are buttons, so their Click bubbles up to the list; the handler keeps
			// only GridViewColumnHeader sources.
			this.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
		}

		private void Sort(string sortBy, ListSortDirection direction)
		{
			// The as-cast gives null unless the default view is a ListCollectionView, as for IList
			// sources; other lists are left unsorted.
			ListCollectionView lcv = CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
			if (lcv == null)
				return;
			// A new comparer replaces any earlier one, and Refresh reorders the view at once.
			lcv.CustomSort = new CustomSort() { Property = sortBy, Direction = direction };
			lcv.Refresh();
		}

		GridViewColumnHeader _lastHeaderClicked = null;
		ListSortDirection _lastDirection = ListSortDirection.Ascending;

		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeaderClickedHandler(e.OriginalSource as GridViewColumnHeader);
		}

		private void GridViewColumnHeaderClickedHandler(GridViewColumnHeader headerClicked)
		{
			// The Padding header fills the space after the last column and has no column to sort.
			if (IsSortingEnabled &&
				headerClicked != null &&
				headerClicked.Role != GridViewColumnHeaderRole.Padding)
			{
				ListSortDirection direction;
				// Trace: the first click on a header sorts ascending, the second descending, the
				// third ascending; clicking another header starts at ascending again.
				if (headerClicked != _lastHeaderClicked)
					direction = ListSortDirection.Ascending;
				else
					direction = (_lastDirection == ListSortDirection.Ascending) ?
						ListSortDirection.Descending : ListSortDirection.Ascending;

				// Without a SortField on the column, the header text is the property name; a
				// non-string header leaves it null.
				string sortString = GetSortField(headerClicked.Column);
				if (sortString == null)
					sortString = headerClicked.Column.Header as string;

				Sort(sortString, direction);

				// FindResource throws if either arrow template is missing from the resources this
				// control can reach.
				if (direction == ListSortDirection.Ascending)
				{
					headerClicked.Column.HeaderTemplate =
						this.FindResource("HeaderTemplateArrowUp") as DataTemplate;
				}
				else
				{
					headerClicked.Column.HeaderTemplate =
						this.FindResource("HeaderTemplateArrowDown") as DataTemplate;
				}

				// Remove arrow from previously sorted header if different.
				if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
				{
					_lastHeaderClicked.Column.HeaderTemplate = null;
				}

				_lastHeaderClicked = headerClicked;
				_lastDirection = direction;
			}
		}
	}

	class FixedListViewItem : ListViewItem
	{
		private bool IsControlDown
		{
			get
			{
				return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
			}
		}

		/// <summary>
		/// True only while a press that selected this item awaits its release, so that release
		/// skips the base handler.
		/// </summary>
		private bool _IsSelected = false;

		/// <summary>
		/// A press on an unselected item reaches the base and selects it; on a selected item it is
		/// dropped unless Ctrl is held. Either way the press is marked handled.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			_IsSelected = false;
			if (!this.IsSelected)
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
