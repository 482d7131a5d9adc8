/*
 * Arranges its children side by side in one row, each with an equal share of the width and the
 * full height.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class WeekPanel : Panel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            // With no children this divides by zero, which for doubles raises no exception, and
            // the loop does not run.
            double width = finalSize.Width / Children.Count;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is FrameworkElement child)
                {
                    child.Arrange(new Rect(i * width, 0, width, finalSize.Height));
                }
            }
            return finalSize;
        }
    }
}
