using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace TALDEZA.TaldeTro.Tags
{
    /// <summary>
    /// The tags a FilterButton filters by: an item passes the base filter and, when any tag is
    /// chosen, carries one of them.
    /// </summary>
    public class TagFilterCollection : ObservableCollection<Tag>
    {
        public delegate void FilterNameChangedHandler(object sender);

        public event FilterNameChangedHandler FilterNameChanged;

        /// <summary>
        /// The owner is the FilterButton, not used here (nor named, so the class runs without WPF).
        /// A tag that leaves the design (a reload clears them all) leaves the filter too, as its
        /// check box does.
        /// </summary>
        public TagFilterCollection(object owner)
        {
            var tags = DesignSettings.Current.TagManager.Tags;
            tags.CollectionChanged += (s, e) =>
            {
                foreach (var tag in this.Where(t => !tags.Contains(t)).ToList())
                {
                    Remove(tag);
                }
            };
        }

        public Predicate<object> BaseFilter { get; set; }

        public bool Filter(object item)
        {
            if (BaseFilter != null && !BaseFilter(item))
            {
                return false;
            }
            var tagable = item as ITagable;
            return Count == 0 || (tagable != null && tagable.Tags.Any(Contains));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            FilterNameChanged?.Invoke(this);
        }
    }
}
