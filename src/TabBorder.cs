/*
 * Draws a notebook-style tab outline itself instead of relying on Border's own rendering.
 * IsSelected is registered with AffectsRender, so changing it redraws the control. OnRender then
 * builds a closed outline from ActualWidth and ActualHeight. A selected tab reaches 5 units
 * further left and gets a pointed right edge, while an unselected one is a rectangle whose right
 * side is not stroked.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TALDEZA.TaldeTro
{
	/// <summary>
	/// A border drawn like a notebook tab that can be selected
	/// </summary> 
	internal class TabBorder : Border
	{
		/// <summary>
		/// Determines if the TabBorder is currently selected
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(TabBorder), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		static TabBorder()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabBorder), new FrameworkPropertyMetadata(typeof(TabBorder)));
            // One frozen pen is shared by all instances: a 3-unit white stroke at alpha 64 of 255,
            // used as an inner highlight.
            HiLitePen = new Pen(new SolidColorBrush(Color.FromArgb(64, 255, 255, 255)), 3);
            HiLitePen.Freeze();
		}

        static Pen HiLitePen;

        protected override void OnRender(DrawingContext drawingContext)
        {
            double height = this.ActualHeight;
            double width = this.ActualWidth;

            // A selected tab starts at x = -5, so it draws 5 units outside its own left bound.
            double l = (IsSelected ? -5 : 0);
            double vc = height / 2;
            StreamGeometry geo = new StreamGeometry();
            // Half-pixel guidelines snap the 1-unit outline to device pixels so it stays crisp;
            // the matching Pop is the last call in this method.
            drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { 0.5, width + 0.5 }, new double[] { 0.5, height + 0.5 }));
            using (StreamGeometryContext context = geo.Open())
            {
                context.BeginFigure(new Point(l, 0), true, true);
                context.LineTo(new Point(width, 0), true, false);
                // For an unselected tab, the right side is added with stroking turned off, so no
                // border line is drawn there.
                if (IsSelected)
                {
                    // The tip sits half the centre height beyond the right edge: for a height of
                    // 40, vc is 20 and the tip is at (width + 10, 20).
                    context.LineTo(new Point(width + vc / 2, vc), true, false);
                    context.LineTo(new Point(width, height), true, false);
                }
                else
                    context.LineTo(new Point(width, height), false, false);

                context.LineTo(new Point(l, height), true, false);
                context.LineTo(new Point(l, 0), true, false);
            }
            geo.Freeze();
            if (IsSelected)
            {
                drawingContext.DrawGeometry(this.Background, null, geo);

                // Clipping to the shape hides the outer half of the 3-unit highlight stroke,
                // leaving a soft band just inside the outline.
                drawingContext.PushClip(geo);
                drawingContext.DrawGeometry(null, HiLitePen, geo);
                drawingContext.Pop();

                drawingContext.DrawGeometry(null, new Pen(this.BorderBrush, 1), geo);

            }
            else
            {
                drawingContext.DrawGeometry(this.Background, new Pen(this.BorderBrush, 1), geo);
            }
            drawingContext.Pop();
        }
	}
}
