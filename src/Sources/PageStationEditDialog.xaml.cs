/*
 * Modal editor for one or more page stations, bound to a multi-edit model through DataContext. It
 * remembers the last tab across dialogs, and it filters revert options by the edited model's
 * button count. It also hides ad-hoc commands. OK runs validation for the logon-capable model
 * before it returns true.
 */
using TALDEZA.TaldeTro.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TALDEZA.TaldeTro.Sources
{
    public partial class PageStationEditDialog : Window
    {
        /// <summary>
        /// The field is static, so it is shared by every dialog. It is restored on Loaded only if
        /// that tab exists and is visible.
        /// </summary>
        static int LastSelectedTabIndex;

        public PageStationEditDialog()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
            Loaded += (s, e) =>
            {
                if ((LastSelectedTabIndex < _Tabs.Items.Count)
                    && ((_Tabs.Items[LastSelectedTabIndex] as FrameworkElement).Visibility == Visibility.Visible))
                {
                    _Tabs.SelectedIndex = LastSelectedTabIndex;
                }
            };

            Unloaded += (s, e) =>
            {
                LastSelectedTabIndex = _Tabs.SelectedIndex;
            };

            DataContextChanged += (s, e) =>
            {
                // Re-filter the revert options for the new station type
                var cvs = FindResource("RevertOptions") as CollectionViewSource;
                if (cvs != null)
                {
                    // The revert filter depends on the DataContext's type, so the view is
                    // refreshed when that type changes.
                    cvs.View.Refresh();
                }
            };
        }

        protected void OnOk(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Only the logon-capable model is validated; any other model closes straight away.
            var vm = DataContext as MultiEditPageStation16;
            if (vm != null)
            {
                try
                {
                    vm.Validate();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message,
                        "Page Station Edit",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    return;
                }
            }

            // A true DialogResult makes ShowDialog return true, which is the caller's signal to
            // apply the edits.
            DialogResult = true;
            Close();
        }

        private void HelpExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MainControl.OpenHelp(this, "Page Stations");
            e.Handled = true;
        }

        int ButtonCount
        {
            get
            {
                // MultiEditPageStation16 derives from MultiEditPageStation<PageStation1600>, so it
                // matches the check that returns 4. An unrecognised model gives 0.
                if (DataContext is MultiEditPageStation<PageStation400>)
                {
                    return 4;
                }
                if (DataContext is MultiEditPageStation<PageStation800>)
                {
                    return 8;
                }
                if (DataContext is MultiEditPageStation<PageStation1600>)
                {
                    return 4;
                }
                if (DataContext is MultiEditPageStation<PageStation1650>)
                {
                    return 16;
                }

                return 0;
            }
        }

        private void CollectionViewSource_Filter_1(object sender, FilterEventArgs e)
        {
            var revertOption = (RevertOptions)(e.Item as EnumValue).Value;
            // An option is kept when its numeric value fits the button count. With 8 buttons,
            // options valued up to 8 are kept.
            e.Accepted = ((int) revertOption) <= ButtonCount;
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Command command = e.Item as Command;
            // Ad-hoc commands are never offered for assignment.
            e.Accepted = command.IsAdHoc == false;
        }
    }
}
