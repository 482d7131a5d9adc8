/*
 * Collapses edits to an ObservableCollection into one parameterless CollectionChanged event,
 * together with property changes of INotifyPropertyChanged items that arrive through later Add or
 * Replace events. The constructor only hooks the collection, so items already present at that
 * point are not watched. Subscribed items are kept in _Watched so a Reset can unsubscribe them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TALDEZA.TaldeTro
{
	internal class CollectionWatcher<T>
	{
		public CollectionWatcher(ObservableCollection<T> collection)
		{
			collection.CollectionChanged += new NotifyCollectionChangedEventHandler(collection_CollectionChanged);
		}

		/// <summary>
		/// Add and Remove subscribe and unsubscribe item PropertyChanged, Replace does both; Reset
		/// unsubscribes every watched item, because Reset carries no OldItems. Move changes no
		/// subscriptions.
		/// </summary>
		void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
					{
						foreach (object item in e.NewItems)
						{
							INotifyPropertyChanged notify = item as INotifyPropertyChanged;
							if (notify != null)
							{
								notify.PropertyChanged += new PropertyChangedEventHandler(watch_PropertyChanged);
								_Watched.Add(notify);
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					if (e.OldItems != null)
					{
						foreach (object item in e.OldItems)
						{
							INotifyPropertyChanged notify = item as INotifyPropertyChanged;
							if (notify != null)
							{
								notify.PropertyChanged -= new PropertyChangedEventHandler(watch_PropertyChanged);
								_Watched.Remove(notify);
							}
						}
					}
					if (e.Action == NotifyCollectionChangedAction.Replace)
						goto case NotifyCollectionChangedAction.Add;
					break;
				case NotifyCollectionChangedAction.Reset:
					foreach (INotifyPropertyChanged notify in _Watched)
					{
						notify.PropertyChanged -= new PropertyChangedEventHandler(watch_PropertyChanged);
					}
					_Watched.Clear();
					break;
				case NotifyCollectionChangedAction.Move:
				default:
					break;
			}
			// Raised after every collection change, Move and unlisted actions included, once the
			// subscriptions are updated.
			if (CollectionChanged != null)
			{
				CollectionChanged();
			}
		}

		void watch_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged();
			}
		}

		public delegate void CollectionChangedHandler();
		public event CollectionChangedHandler CollectionChanged;

		/// <summary>
		/// An item added twice is subscribed and listed twice; each Remove undoes only one of them.
		/// </summary>
		List<INotifyPropertyChanged> _Watched = new List<INotifyPropertyChanged>();
	}
}
