/*
 * A list box whose selected items can be dragged onto another item. A press records the pointer
 * position, and moving past the system drag distance with the left button held starts a drag that
 * carries a list of the selected items. While dragging, the item under the pointer is flagged
 * through DragHelper. On drop the flag is cleared and ItemsReordered reports the moved items and
 * the drop target's data, leaving the actual reordering to the handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace TALDEZA.TaldeTro
{
    internal class ReorderAdorner : Adorner
    {
        private VisualCollection _Visuals;
        public ReorderAdorner(UIElement adorned, DrawingVisual visual)
            : base(adorned)
        {
            this._Visuals = new VisualCollection(this);
            this._Visuals.Add(visual);
        }
    }

    /// <summary>
    /// Supports dragging of items inside the container
    /// </summary>
    public class ReorderableListBox : FixedListBox
    {
        /// <summary>
        /// MovedItems is the dragged list, or null if the drop carried other data; TargetItem is
        /// the data context of the element dropped on, or null.
        /// </summary>
        public class ReorderEventArgs : EventArgs
        {
            public List<object> MovedItems { get; set; }
            public object TargetItem { get; set; }
        }
        public delegate void ReorderEventHandler(object sender, ReorderEventArgs e);

        public event ReorderEventHandler ItemsReordered;

        private AdornerLayer _AdornerLayer;
        private ReorderAdorner _Adorner;

        private DrawingVisual _AdornerVisual = new DrawingVisual();
        private Point _DownPoint;
        private bool _IsAdornerVisible;
        private FrameworkElement _LastDropTarget;
        
        public ReorderableListBox()
        {
            this.AllowDrop = true;
            this._AdornerLayer = AdornerLayer.GetAdornerLayer(this);
            this._Adorner = new ReorderAdorner(this, this._AdornerVisual);
        }

        private bool IsAdornerVisible
        {
            set
            {
                if (value && !this._IsAdornerVisible)
                {
                    this._AdornerLayer.Add(this._Adorner);
                }
                else if (!value && this._IsAdornerVisible)
                {
                    this._AdornerLayer.Remove(this._Adorner);
                }
                this._IsAdornerVisible = value;
            }
        }

       
        /// <summary>
        /// Clears the flag on the previous element before flagging the new one, so at most one item
        /// is marked; setting the same element does nothing.
        /// </summary>
        protected FrameworkElement LastDropTarget
        {
            get { return this._LastDropTarget; }
            set
            {
                if (this._LastDropTarget != value)
                {
                    if (this._LastDropTarget != null)
                    {
                        DragHelper.SetIsDropTarget(this._LastDropTarget, false);
                    }

                    this._LastDropTarget = value;
                    if (this._LastDropTarget != null)
                    {
                        DragHelper.SetIsDropTarget(this._LastDropTarget, true);
                    }
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
            // This is the item containing the element under the pointer; it is null over empty
            // space, which clears the mark.
            this.LastDropTarget = Util.GetParent<ListBoxItem>(e.OriginalSource);
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            this.LastDropTarget = null;
            base.OnDragLeave(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            this.LastDropTarget = Util.GetParent<ListBoxItem>(e.OriginalSource);
            // Effects is set on every drag over so the pointer keeps showing a move.
            e.Effects = DragDropEffects.Move;
            base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            this.LastDropTarget = null;
            List<object> _MovedItems = e.Data.GetData(typeof(List<object>)) as List<object>;
            var tgt = e.OriginalSource as FrameworkElement;
          
            if (this.ItemsReordered != null)
            {
                // OriginalSource is the element that was hit, not the ListBoxItem, but its
                // inherited DataContext is normally the item's data; text elements are reached
                // through FrameworkContentElement.
                this.ItemsReordered(this, new ReorderEventArgs() { MovedItems = _MovedItems, TargetItem = tgt != null ? tgt.DataContext : (e.OriginalSource as FrameworkContentElement)?.DataContext });
            }
            base.OnDrop(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Preview events tunnel, so the press point is recorded even when a child control
            // handles the press.
            _DownPoint = e.GetPosition(this);
        }
        /// <summary>
        /// Returns true when either axis exceeds the system minimum; with a minimum of 4, a move of
        /// (5, 0) counts and (3, 3) does not.
        /// </summary>
        public static bool IsDragMin(Point startPoint, Point currentPoint)
        {
            return Math.Abs(currentPoint.X - startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(currentPoint.Y - startPoint.Y) > SystemParameters.MinimumVerticalDragDistance;
        }
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed &&
                IsDragMin(this._DownPoint, e.GetPosition(this)))
            {
                // The selection is copied into a List<object> because OnDrop looks the data up by
                // that exact type.
                List<object> o = new List<object>();
                foreach (var i in this.SelectedItems)
                {
                    o.Add(i);
                }
                DragDrop.DoDragDrop(this, o, DragDropEffects.All);
            }
        }
    }
}
