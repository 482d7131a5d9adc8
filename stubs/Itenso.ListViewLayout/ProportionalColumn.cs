// Stand-in for the outside ListViewLayout library's ProportionalColumn: the proportional width
// attached to a GridViewColumn, or null for a column of fixed width.
using System.Windows;
using System.Windows.Controls;

namespace Itenso.Windows.Controls.ListViewLayout
{
    public static class ProportionalColumn
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width",
            typeof(double?), typeof(ProportionalColumn), new PropertyMetadata(null));

        public static double? GetProportionalWidth(GridViewColumn column)
        {
            return (double?)column.GetValue(WidthProperty);
        }

        public static void SetWidth(GridViewColumn column, double? width)
        {
            column.SetValue(WidthProperty, width);
        }
    }
}
