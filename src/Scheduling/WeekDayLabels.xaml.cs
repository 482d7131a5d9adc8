/*
 * Builds the pieces of a week schedule grid and two editing helpers. Each day column has a drawn
 * half-hour grid, and events are laid out over it by start time. Events that overlap in time share
 * the column width side by side. A double-click on the column creates an event at the clicked half
 * hour, and clipboard commands act on the selected occurrences in the shared schedule. Design XML
 * is parsed into read-write external controls and snapshots, held in observable collections. One
 * proxy object edits many items: properties the items share are merged into it, and only unmixed
 * values are written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALDEZA.TaldeTro.Scheduling
    {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for WeekDayLabels.xaml
    /// </summary>
    public partial class WeekDayLabels : UserControl
    {
        /// <summary>
        /// Holds 48 times on one fixed day, one for each half hour from 00:00 to 23:30; only the
        /// time part is meant for display.
        /// </summary>
        List<DateTime> _Times = new List<DateTime>();

        public WeekDayLabels()
        {
            // Each hour i adds i:00 and then i:30, so the list stays in time order and index n
            // stands for n times 30 minutes; for example, index 3 is 01:30.
            for (int i = 0; i < 24; i++)
            {
                _Times.Add(new DateTime(2000, 1, 1, i, 0, 0));
                _Times.Add(new DateTime(2000, 1, 1, i, 30, 0));
            }

            this.DataContext = _Times;

            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }
    }

	/// <summary>
	/// Stacks its children in equal rows. Measure reports the sum of the child heights, but arrange
	/// ignores desired heights and splits the final height evenly; for example, 48 children in 960
	/// px get 20 px each.
	/// </summary>
	public class WeekLabelsPanel : System.Windows.Controls.Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			Size sz = new Size();
			foreach (System.Windows.FrameworkElement fe in Children.OfType<FrameworkElement>())
			{
				fe.Measure(availableSize);
				sz.Height += fe.DesiredSize.Height;
				// Width is overwritten for each child, so the reported width is that of the last
				// child, not the widest.
				sz.Width = fe.DesiredSize.Width;
			}
			return sz;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (Children.Count > 0)
			{
				double height = finalSize.Height / Children.Count;
				for (int i = 0; i < Children.Count; i++)
				{
					FrameworkElement el = Children[i] as FrameworkElement;
					if (el != null)
					{
						el.Arrange(new Rect(0, i * height, finalSize.Width, height));
					}
				}
			}

			return base.ArrangeOverride(finalSize);
		}
	}
}

namespace TALDEZA.TaldeTro.Scheduling
	{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Interaction logic for WeekDayControl.xaml
	/// </summary>
	public partial class WeekDayControl : UserControl
    {
        public WeekDayControl()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        /// <summary>
        /// A single click focuses the control so that its command bindings can receive keyboard
        /// commands. A double-click opens the dialog for a new event. The mouse event is marked
        /// handled in every case.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus();

            if (e.ClickCount == 2)
            {
                // New event
                Day day = Util.GetDataContext<Day>(this);
                if (day != null)
                {
                    Point pt= e.GetPosition(this);
                    DateTime dt = day.Date;
                    // Maps the click height to fractional hours of the day. For example, a click
                    // at 175 of 200 px gives 21.0 and so 21:00, while 21.6 gives 21:30. The
                    // minutes become 30 only when the fraction is above 0.5, so exactly 0.5 gives
                    // :00.
                    double hh = pt.Y / ActualHeight * 24.0;
                    dt = dt.AddHours(Math.Floor(hh));
                    dt = dt.AddMinutes(hh - Math.Floor(hh) > 0.5 ? 30 : 0);

                    // The default command is the first one in the design that is neither a paging
                    // request nor the empty command; if none qualifies, Command is null.
                    Event ev = new Event
                        {
                            StartDate = dt,
                            Command = DesignSettings.Current.Commands.FirstOrDefault(c => !(c is Commands.PagingRequest) && c != Commands.Command.Empty),
                            Name = "New Event"
                        };
                    // The event is added only when the dialog returns true. Occurrences are then
                    // recomputed for the days of the enclosing CalendarView, if there is one.
                    if (EventEditDialog.Edit(ev, this))
                    {
                        DesignSettings.Current.Schedule.AddEvent(ev);
                        CalendarView parent = Util.GetParent<CalendarView>(this);
                        if (parent != null)
                        {
                            DesignSettings.Current.Schedule.UpdateOccurrences(parent.Days);
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete acts only on the single SelectedItem, whereas Cut and Copy take every
            // selected occurrence.
            e.CanExecute = _List.SelectedItem != null;
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignSettings.Current.Schedule.RemoveEvent((_List.SelectedItem as EventOccurrence).Event);
        }

        private void Cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _List.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Copies the events to the clipboard first, then removes them. ToList copies the selection
        /// first, so the loop does not enumerate SelectedItems while events are being removed.
        /// </summary>
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //copy
            Event.ToClipboard(_List.SelectedItems.OfType<EventOccurrence>().Select(x => x.Event).ToList());

            //cut
            foreach (EventOccurrence eo in _List.SelectedItems.OfType<EventOccurrence>().ToList())
            {
                DesignSettings.Current.Schedule.RemoveEvent(eo.Event);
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
            e.CanExecute = Scheduling.Event.InClipboard();
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Pastes into this column's day; the DataContext is taken to be a Day.
            PasteSequenceDialog.PasteEvents(this, (this.DataContext as Day).Date);
        }

        private void ListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears the selection only when keyboard focus has left the whole control; moving
            // focus between elements inside it keeps the selection.
            if (!IsKeyboardFocusWithin)
            {
                (sender as ListBox).SelectedIndex = -1;
            }
        }
    }


}

namespace TALDEZA.TaldeTro.Scheduling
	{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Draws one day column's background: a bordered fill, 23 hour lines, and a highlight on the
	/// half-hour cell under the mouse.
	/// </summary>
	public class WeekDayCanvas : Control
	{
		// Painting params are constant, so construct them once and freeze
		// for performance.
		Pen pen1 = new Pen(Brushes.DimGray, 1.0);

		public WeekDayCanvas()
		{
			// A frozen pen cannot change afterwards, so each render reuses it without change
			// notifications.
			pen1.Freeze();
		}

		protected override void OnRender(DrawingContext dc)
		{
			// Force 1-pixel lines to have their ends lined up with pixel boundaries
			// instead of between pixels deterministically.
			GuidelineSet guides = new GuidelineSet();
			for (int i = 1; i < 24; i++)
			{
				// These guideline positions use the same 1 to 23 hour steps as the lines drawn
				// below, and the two loops must stay in step.
				guides.GuidelinesY.Add(ActualHeight / 24.0 * i + 0.5);
			}
			dc.PushGuidelineSet(guides);

			// Day backgrounds
			dc.DrawRectangle(Brushes.AliceBlue, new Pen(Brushes.DimGray, 1.0), new Rect(0, 0, ActualWidth, ActualHeight));

			// Mouseover highlight
			if (IsMouseOver)
			{
				Point pt = Mouse.GetPosition(this);
				// Truncates to one of 48 half-hour rows. For example, the mouse at 130 of 480 px
				// gives row 13, so the 10 px band starting at 130 is filled.
				double cellHt = ((int)(pt.Y / ActualHeight * 48)) * ActualHeight / 48.0;
				dc.DrawRectangle(Brushes.LightBlue, null,
					new Rect(0, cellHt, ActualWidth, ActualHeight / 48.0));
			}

			// Horizontal Grid lines
			for (int i = 1; i < 24; i++)
			{
				dc.DrawLine(this.pen1, new Point(0, ActualHeight / 24.0 * i), new Point(ActualWidth, ActualHeight / 24.0 * i));
			}
			// Matches the PushGuidelineSet above; each push in OnRender needs its own pop.
			dc.Pop();

		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Redrawing after the mouse leaves removes the highlight, because IsMouseOver is then
			// false.
			InvalidateVisual();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Each move forces a full redraw, so the highlight follows the pointer cell by cell.
			InvalidateVisual();
			base.OnMouseMove(e);
		}
	}
}

namespace TALDEZA.TaldeTro.Scheduling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

	// Event Panel
	// Do simple layout of overlapped events
    internal class WeekDayPanel : Panel
    {
		/// <summary>
		/// Subscribes to each added child's event and unsubscribes from each removed one, so any
		/// event property change re-runs layout. Children whose data context is not an
		/// EventOccurrence are ignored.
		/// </summary>
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			if (visualAdded != null)
			{
				EventOccurrence eo = Util.GetDataContext<EventOccurrence>(visualAdded);
				if (eo != null)
				{
					eo.Event.PropertyChanged += ev_PropertyChanged;
				}
			}

			if (visualRemoved != null)
			{
				EventOccurrence eo = Util.GetDataContext<EventOccurrence>(visualRemoved);
				if (eo != null)
				{
					eo.Event.PropertyChanged -= ev_PropertyChanged;
				}
			}

			InvalidateArrange();
			InvalidateMeasure();

			base.OnVisualChildrenChanged(visualAdded, visualRemoved);

		}

		void ev_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Any property change of a shown event, not only its start time, triggers a new
			// measure and arrange.
			InvalidateArrange();
			InvalidateMeasure();
		}


        /// <summary>
        /// Relative vertical position of a child, taken from the start time of its event.
        /// </summary>
        double GetTop(UIElement child)
        {
            // Returns the start time as a fraction of the day, ignoring the date; for example,
            // 06:00 gives 0.25.
            return Util.GetDataContext<EventOccurrence>(child).Event.StartDate.TimeOfDay.TotalHours / 24;
        }
		
		// Panel measure - same partition as arrange
	    private List<List<UIElement>> GetOverlap(Size sz)
        {
		    // Groups children by pixel top and walks them in top order. A new group starts only
		    // when a top lies strictly below the lowest bottom seen so far, so chains of
		    // overlapping events share one group. For example, tops 0, 20 and 60 with heights of
		    // 30: 20 joins the first group, while 60 starts a new one because it is past 50. The
		    // first group stays empty when the earliest top is above 0, and loops over it do
		    // nothing. During measure, the heights used come from the previous pass, because
		    // children are measured only after grouping.
		    var dict = Children.OfType<UIElement>().ToLookup(child => sz.Height * GetTop(child));
		    
			List<List<UIElement>> result = new List<List<UIElement>>();
		    List<UIElement> current = new List<UIElement>();
		    result.Add(current);
		    var last = 0.0;
		    foreach (var kvp in dict.OrderBy(kvp => kvp.Key))
		    {
			    if (kvp.Key > last)
			    {
				    // No overlap.
				    current = new List<UIElement>();
				    result.Add(current);
			    }

			    foreach (UIElement child in kvp)
			    {
				    current.Add(child);
				    last = Math.Max(last, kvp.Key + child.DesiredSize.Height);
			    }
		    }

			return result;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
			var overlaps = GetOverlap(availableSize);

	        double margin = 2;
			foreach (var overlap in overlaps)
			{
				int cn = overlap.Count;
				// Each group splits the width into equal columns, with a 2 px margin at both sides
				// and between columns; for example, 100 px and 3 events give (100 - 4 - 4) / 3,
				// about 30.67 px each.
				double width = Math.Max(0, (availableSize.Width - 2 * margin - margin * (cn - 1)) / cn);
				for (int i = 0; i < cn; i++)
				{
					overlap[i].Measure(new Size(width, availableSize.Height));
				}
			}

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
			var overlaps = GetOverlap(finalSize);
			
	        double margin = 2;
			foreach (var overlap in overlaps)
			{
				int cn = overlap.Count;
				double width = Math.Max(0, (finalSize.Width - 2 * margin - margin * (cn - 1)) / cn);
				for (int i = 0; i < cn; i++)
				{
					var child = overlap[i];

					// Column i starts at margin + i * (width + margin). The top is the day
					// fraction times the final height, and the height stays the child's desired
					// height.
					child.Arrange(new Rect(margin + i * (width + margin), finalSize.Height * GetTop(overlap[i]),
						width, child.DesiredSize.Height));
				}
			}

	        return finalSize;
        }
    }
}

namespace TALDEZA.TaldeTro.ExternalControls
    {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Xml;

    /// <summary>
    /// Equality compares Name and Type, but the hash uses Name alone, so equal objects still hash
    /// alike and same-name controls of different types only share a bucket.
    /// </summary>
    public class ExternalControl
    {
        public string Name { get; set; }
        public ExternalControlType Type { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public override bool Equals(object obj)
        {
            return (obj is ExternalControl) &&
                Name.Equals((obj as ExternalControl).Name) &&
                Type == (obj as ExternalControl).Type;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }

    /// <summary>
    /// Equality and hash use Name only, so two snapshots with different Count values compare equal.
    /// </summary>
    public class Snapshot
    {
        public string Name { get; set; }
        public int Count { get; set; }

        public override bool Equals(object obj)
        {
            return (obj is Snapshot) && Name.Equals((obj as Snapshot).Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }

    /// <summary>
    /// Exposes its observable collections typed as plain Collection. Parsing clears and refills
    /// them in place, so anything bound to them keeps the same collection objects.
    /// </summary>
    public class Manager
    {
	    public Collection<ExternalControl> Controls => _Controls;
	    ObservableCollection<ExternalControl> _Controls = new ObservableCollection<ExternalControl>();

	    public Collection<Snapshot> Snapshots => _Snapshots;
	    ObservableCollection<Snapshot> _Snapshots = new ObservableCollection<Snapshot>();

	    /// <summary>
        /// EXTREMELY hacky - load controls directly from the XML design doc.
        /// </summary>
        /// <param name="doc"></param>
        private void Parse(XmlDocument doc)
        {
            // XmlSerializer is slow, so parse out the namespace here...
            _Controls.Clear();
            // Keeps only controls with a non-empty Id and a Mode of exactly "RW". An unknown Type
            // hits the switch default, whose continue moves on to the next element.
            foreach (XmlElement el in doc.SelectNodes("Design/ExternalControls/Control").OfType<XmlElement>())
            {
                string type = el.GetAttribute("Type");
                string name = el.GetAttribute("Id");
                string mode = el.GetAttribute("Mode");

                if (string.IsNullOrEmpty(name) || mode != "RW")
                {
                    continue;
                }

                ExternalControl c = new ExternalControl { Name = name };

                switch (type)
                {
                    case "Trigger":
                        c.Type = ExternalControlType.Trigger;
                        break;
                    case "Boolean":
                        c.Type = ExternalControlType.Boolean;
                        break;
                    case "String":
                        c.Type = ExternalControlType.String;
                        break;
                    case "Float":
                        // Float maps to the Value type. Minimum and maximum are read only for
                        // Float and Integer; the other types keep 0 for both.
                        c.Type = ExternalControlType.Value;
                        c.MinValue = el.GetAttributeDouble("MinimumValue");
                        c.MaxValue = el.GetAttributeDouble("MaximumValue");
                        break;
                    case "Integer":
                        c.Type = ExternalControlType.Integer;
                        c.MinValue = el.GetAttributeDouble("MinimumValue");
                        c.MaxValue = el.GetAttributeDouble("MaximumValue");
                        break;
                    default:
                        continue;
                }

                _Controls.Add(c);
            }

            _Snapshots.Clear();
            // Adds every Snapshot element, even one with an empty Name.
            foreach (XmlElement el in doc.SelectNodes("Design/Snapshots/Snapshot").OfType<XmlElement>())
            {
                _Snapshots.Add(new Snapshot
                {
                    Name = el.GetAttribute("Name"),
                    Count = el.GetAttributeInt("Count")
                });
            }
        }

        public void Load(XmlDocument doc)
        {
            Parse(doc);
        }
    }
}

namespace TALDEZA.TaldeTro.EditHelper
    {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Controls;
    using TALDEZA.TaldeTro.Commands;

    /// <summary>
    /// Apply does nothing here, so a spec with no typed override leaves any collection untouched.
    /// </summary>
    public class BaseSpec
    {
        public virtual void Apply(object collection)
        {
        }
    }
    /// <summary>
    /// A non-template version for situations where support for template classes
    /// is poor, such as XAML designer.
    /// </summary>
    public class OutputSpec : BaseSpec, System.ComponentModel.INotifyPropertyChanged
    {
        private bool? _IsSelected;
        /// <summary>
        /// Three states: true adds Value, false removes it, and null leaves the collection as it is
        /// in the generic Apply.
        /// </summary>
        public bool? IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // PropertyChanged is raised only when the value actually changes; the same guard
                // applies to IsEnabled.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _IsEnabled = true;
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

        public virtual String Name
        {
            get { return ""; }
        }

        public virtual String Grouping { get; set; }

        private void OnPropertyChanged(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class OutputSpec<T> : OutputSpec
    {
        public T Value { get; set; }

        /// <summary>
        /// A collection that is not a Collection&lt;T&gt; is ignored, so a spec whose T does not
        /// match does nothing.
        /// </summary>
        public override void Apply(object collection)
        {
            if (collection is Collection<T>)
            {
                _Apply(collection as Collection<T>);
            }
        }

        public void _Apply(Collection<T> collection)
        {
            // Contains guards both branches, so applying the same spec twice adds no duplicate and
            // removes nothing extra.
            if (IsSelected == true)
            {
                if (!collection.Contains(Value))
                {
                    collection.Add(Value);
                }
            }
            else if (IsSelected == false)
            {
                if (collection.Contains(Value))
                {
                    collection.Remove(Value);
                }
            }
        }
    }


    /// <summary>
    /// Edits several items through one proxy Value. Add merges each item's shared properties into
    /// Value and marks the ones that disagree as mixed. Apply then writes every unmixed value back
    /// to each item. BlockUpdates is set on Value and is never copied in either direction.
    /// </summary>
    public class MultiEdit<T> : IMultiEdit where T : IMultiEditTarget, new()
        {
        public MultiEdit(IEnumerable<T> items)
		{
				Value = new T();
				Value.BlockUpdates = true;
			foreach (T item in items)
			{
				Add(item);
			}
		}

		public MultiEdit(IEnumerable<object> items)
		{
			if (Value == null)
			{
				Value = new T();
			}
			// Set before any item is merged, while Value is still new.
			Value.BlockUpdates = true;

			foreach (object item in items)
			{
				Add(item);
			}
		}


	    public T Value
        {
            get { return _Value; }

            set { _Value = value; }
        }
	    private T _Value;
	    protected List<object> Items = new List<object>();
	    // What each mixed property holds on Value once nulled: null, or a value type's default.
	    private Dictionary<string, object> _Mixed = new Dictionary<string, object>();

        public IEnumerable<T> EditedItems
        {
            get { return Items.OfType<T>(); }
        }

        protected bool IsEmpty
        {
            get { return Items.Count == 0; }
        }

	    public bool IsMulti
        {
            get { return Items.Count > 1; }
        }

        public bool IsSingle
        {
            get { return Items.Count == 1; }
        }

        private bool IsPropEqual(PropertyInfo prop, object a, object b)
        {
            object a1 = a != null ? prop.GetValue(a, null) : null;
            object b1 = b != null ? prop.GetValue(b, null) : null;

            // A null on Value counts as unequal to everything, null included. So a property that
            // is already mixed is re-marked for each later item, and a property that is null on
            // all items ends up marked as mixed.
            return (a1 != null) && a1.Equals(b1);
        }

	    public virtual void Add(object item)
        {
            // Only properties that both Value and the item have are merged; an item's other
            // properties are never touched.
            foreach (var prop in PropertyUtil.GetCommonProperties(Value, item))
            {
	            if (prop.Name == "BlockUpdates")
		            continue;

                // The first item seeds every shared property. Each later item that differs nulls
                // that property, which marks it as mixed; a value type gets its default instead.
                if (IsEmpty)
                {
					prop.SetValue(Value, prop.GetValue(item, null), null);
                }
                else if (!IsPropEqual(prop, Value, item))
                {
                    // If the properties are mis-matched, set to null
                    prop.SetValue(Value, null, null);
                    _Mixed[prop.Name] = prop.GetValue(Value, null);
                }
            }

            // The item is appended after merging, so IsEmpty is true only while the first item is
            // being processed.
            Items.Add(item);
        }


		public virtual void Apply()
		{
			foreach (object item in Items)
			{
				foreach (var prop in PropertyUtil.GetCommonProperties(Value, item))
				{
					if (prop.Name == "BlockUpdates")
						continue;

					// A mixed int left at 0 is skipped, while setting it to 5 writes 5 to every
					// item; an explicit 0 is skipped as well, and an unmixed property set to null
					// is never written.
					object o = prop.GetValue(Value, null);
					// Null, meaning mixed, is never written back, nor a mixed value type still at its
					// default, so each item keeps its own value for that property.
					if (o != null && !(_Mixed.ContainsKey(prop.Name) && o.Equals(_Mixed[prop.Name])))
					{
						prop.SetValue(item, o, null);
					}
				}
			}
		}
	}
}
