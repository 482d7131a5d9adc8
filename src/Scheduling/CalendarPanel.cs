/*
 * Lays out its children as a grid of seven columns, filled left to right and row by row. The rows
 * share the height equally.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class CalendarPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            if (double.IsInfinity(availableSize.Height))
            {
                // An unbounded height, as inside a scroll viewer, gets a fixed 200, because
                // measure may not return an infinite size.
                return new Size(availableSize.Width, 200);
            }
            else
            {
                return availableSize;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = finalSize.Width / 7;
            // Rounds the row count up. For example, 8 children give 7/7+1 = 2 rows, and 0 children
            // give -1/7+1 = 1 row, since integer division truncates toward zero.
            int rows = (Children.Count - 1) / 7 + 1;
            double height = finalSize.Height / rows;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is FrameworkElement child)
                {
                    int rowNumber = i / 7;
                    int columnNumber = i % 7;
                    child.Arrange(new Rect(columnNumber * width, rowNumber * height, width, height));
                }
            }
            return finalSize;
        }
    }
}
