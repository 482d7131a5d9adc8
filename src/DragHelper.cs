using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro
{
	// Attached property to tell a UIElement it is a drop target.
	public class DragHelper
	{
		// Using a DependencyProperty as the backing store for IsDropTarget.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsDropTargetProperty =
			DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragHelper), new FrameworkPropertyMetadata((bool)false, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// AffectsRender makes a style or template react when the drop-target highlight changes.
		/// </summary>
		public static void SetIsDropTarget(UIElement element, bool value)
		{
			element.SetValue(IsDropTargetProperty, value);
		}

		public static bool GetIsDropTarget(UIElement element)
		{
			return (bool)element.GetValue(IsDropTargetProperty);
		}
	}

	public class DragCommand
	{
		/// <summary>
		/// The clipboard format used by this drag object. (Can be set to any unique identifier)
		/// </summary>
		public static string Format = "TaldezaDragCommand";

		/// <summary>
		/// Initiates a drag event from the specified DependencyObject
		/// </summary>
		/// <param name="src"></param>
		public virtual void DoDrag(DependencyObject src)
		{
			// The command object itself is the payload, so a drop inside this process gets the
			// same instance back.
			DataObject dataObject = new DataObject(DragCommand.Format, this);
			DragDrop.DoDragDrop(src, dataObject, DragDropEffects.All);
		}

		/// <summary>
		/// Gets the DragCommand from the event args, or null if the event doesn't contain a DragCommand.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public static DragCommand Get(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DragCommand.Format))
				return e.Data.GetData(DragCommand.Format) as DragCommand;
			return null;
		}

		/// <summary>
		/// At most one element is flagged as drop target at a time.
		/// </summary>
		private FrameworkElement _LastDropTarget;

		protected FrameworkElement LastDropTarget
		{
			get { return _LastDropTarget; }
			// Clears the flag on the previous target before flagging the new one; assigning null
			// just clears it.
			set
			{
				if (_LastDropTarget != null)
					DragHelper.SetIsDropTarget(_LastDropTarget, false);
				_LastDropTarget = value;
				if (_LastDropTarget != null)
					DragHelper.SetIsDropTarget(_LastDropTarget, true);
			}
		}

		/// <summary>
		/// Called from the DragEnter event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void DragEnter(object sender, DragEventArgs e)
		{
		}

		/// <summary>
		/// Called from the DragLeave event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void DragLeave(object sender, DragEventArgs e)
		{
			this.LastDropTarget = null;
		}

		/// <summary>
		/// Called from the DragOver event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void DragOver(object sender, DragEventArgs e)
		{
			this.LastDropTarget = GetDropTarget(sender, e);
			e.Effects = this.LastDropTarget == null ? DragDropEffects.None : DragDropEffects.Copy;
			e.Handled = true;
		}

		/// <summary>
		/// Called from the Drop event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void Drop(object sender, DragEventArgs e)
		{
			// Clears the highlight only; subclasses perform the drop itself.
			this.LastDropTarget = null;
		}

		/// <summary>
		/// Resolves which FrameworkElement is the drop target
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		public virtual FrameworkElement GetDropTarget(object sender, DragEventArgs e)
		{
			return null;
		}
	}
}
