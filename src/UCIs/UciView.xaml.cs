/*
 * Lists UCIs and opens one shared edit dialog for all selected ones. The converter maps a count to
 * visibility.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Security;

namespace TALDEZA.TaldeTro.UCIs
{
    public partial class UciView : UserControl, IHelpItem
    {
        public string HelpLink
        {
            get { return "User Control Interfaces"; }
        }

        public UciView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        private void EditUCI(object sender, RoutedEventArgs e)
        {
            // All selected UCIs share one wrapper. Apply runs only when the dialog returns true,
            // which happens after OK.
            var multi = new MultiEditUCI(_List.SelectedItems.OfType<UCI>());
            var dialog = new UciEditDialog
            {
                Owner = Window.GetWindow(this),
                DataContext = multi
            };

            if (dialog.ShowDialog() == true)
                multi.Apply();

            e.Handled = true;
        }

    }

    public class CountToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns Visible only when the count is 0 and Collapsed otherwise. The value must be a
        /// boxed int or the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var int_val = (int)value;
            if (int_val == 0)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
