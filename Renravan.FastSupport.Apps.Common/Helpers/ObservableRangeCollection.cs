/*
 * Extends ObservableCollection with bulk add, remove and replace that change the underlying Items
 * directly. Each call then raises a single collection event instead of one per item. Replace and
 * ReplaceRange clear everything and re-add through AddRange in Reset mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Renravan.FastSupport.Apps.Common.Helpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the ObservableCollection class.
        /// </summary>
        public ObservableRangeCollection() : base() { }

        /// <summary>
        /// Initializes a new instance of the ObservableCollection class that contains
        /// elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">collection: The collection from which the elements are copied.</param>
        /// <exception cref="System.ArgumentNullException">The collection parameter cannot be null.</exception>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // As ObservableCollection does for its own changes, this throws
            // InvalidOperationException if called from inside a CollectionChanged handler while
            // more than one handler is attached.
            CheckReentrancy();

			if (notificationMode == NotifyCollectionChangedAction.Reset)
			{
				// Reset tells listeners to reload everything, so no item list or index is needed.
				foreach (var i in collection) Items.Add(i);

				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
			else
			{
				var startIndex = Count;
				// A List is passed into the event as is, without a copy; any other sequence is
				// materialised once so its items can be both added and reported. Example: with
				// Count 3 and two new items, startIndex is 3 and the event reports them at 3 and
				// 4.
				var itemsList = (collection is List<T>) ? (List<T>)collection : new List<T>(collection);
				foreach (var i in itemsList) Items.Add(i);

				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				OnCollectionChanged(
					new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, itemsList, startIndex));
			}           
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Remove drops only the first equal element for each entry, and entries not in the
            // collection are ignored. One Reset follows even when nothing was removed.
            foreach (var i in collection) Items.Remove(i);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Cleared without its own event; the single Reset raised by AddRange covers both the
            // clear and the adds.
            Items.Clear();
            AddRange(collection, NotifyCollectionChangedAction.Reset);
        }
	}
}
