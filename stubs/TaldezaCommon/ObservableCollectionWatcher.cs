// Stand-in for TaldezaCommon's ObservableCollectionWatcher: reports changes of a collection and
// property changes of the items in it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TALDEZA.Common
{
    public class ObservableCollectionWatcher<T>
    {
        public delegate void ItemChangedHandler(object sender, T item, string propertyName);

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event ItemChangedHandler ItemChanged;

        ObservableCollection<T> _Collection;
        public ObservableCollection<T> Collection
        {
            get { return _Collection; }
            set
            {
                if (_Collection != null)
                {
                    _Collection.CollectionChanged -= OnCollectionChanged;
                    foreach (var item in _Collection)
                        Unwatch(item);
                }
                _Collection = value;
                if (_Collection != null)
                {
                    _Collection.CollectionChanged += OnCollectionChanged;
                    foreach (var item in _Collection)
                        Watch(item);
                }
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    Unwatch(item);
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    Watch(item);
            CollectionChanged?.Invoke(sender, e);
        }

        void Watch(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged += OnItemPropertyChanged;
        }

        void Unwatch(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged -= OnItemPropertyChanged;
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemChanged?.Invoke(this, (T)sender, e.PropertyName);
        }
    }
}
