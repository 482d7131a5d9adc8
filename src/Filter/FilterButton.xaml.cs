using System;
using System.Windows.Controls;
using System.Windows;

namespace TALDEZA.TaldeTro.Filter
{
    /// <summary>
    /// Interaction logic for FilterButton.xaml
    /// </summary>
    public partial class FilterButton : UserControl
    {
        public static DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(ItemCollection), typeof(FilterButton),
            new PropertyMetadata(new PropertyChangedCallback(OnItemsChanged)));

        static private void OnItemsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FilterButton filterButton = sender as FilterButton;
            // The view's filter at the moment Items is set becomes the base filter, so a filter
            // already on the view is kept; with Items null there is none.
            filterButton._TagFilterCollection.BaseFilter = filterButton.Items?.Filter;

            // Rehook everything up to the filter
            filterButton._TagFilterCollection_FilterNameChanged(null);
        }

        public ItemCollection Items
        {
            get { return GetValue(ItemsProperty) as ItemCollection; }
            set { SetValue(ItemsProperty, value); }
        }

        Tags.TagFilterCollection _TagFilterCollection;

        public object Filter
        {
            get { return _TagFilterCollection; }
        }

        public FilterButton()
        {
            _TagFilterCollection = new Tags.TagFilterCollection(this);
            _TagFilterCollection.FilterNameChanged += new Tags.TagFilterCollection.FilterNameChangedHandler(_TagFilterCollection_FilterNameChanged);

            // Shared resources are merged before InitializeComponent so resource lookups in the
            // XAML can resolve.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

			this.InitializeComponent();
		}
		void _TagFilterCollection_FilterNameChanged(object sender)
		{
			// Hook up the filter method for the View
			if (Items != null)
			{
				// Clearing first makes the view drop the old predicate and run the filter again
				// when the new one is set.
				Items.Filter = null;
				Items.Filter = new Predicate<object>(_TagFilterCollection.Filter);
			}
		}

		void Tag_Checked(object sender, RoutedEventArgs e)
		{
			_TagFilterCollection.Add((sender as FrameworkElement).DataContext as Tags.Tag);
		}

		void Tag_Unchecked(object sender, RoutedEventArgs e)
		{
			_TagFilterCollection.Remove((sender as FrameworkElement).DataContext as Tags.Tag);
		}
	}
}
