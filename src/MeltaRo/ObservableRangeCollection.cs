/*
 * Adds bulk insert and remove to ObservableCollection. Items go straight into the protected Items
 * list, so no per-item events fire. After each run, Count, the "Item[]" indexer and one
 * CollectionChanged with the whole run and its start index are raised. AddRange appends by
 * inserting at Count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MeltaRo
{
    /// <summary>
    /// An ObservableCollection that inserts and removes a run of items with one CollectionChanged.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public virtual void AddRange(IEnumerable<T> collection)
        {
            InsertRange(Count, collection);
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CheckReentrancy();
            // The source is read into a list once, so a lazy sequence is enumerated a single time
            // and the same items are both inserted and reported. With index 2 and items a, b, a
            // lands at 2 and b at 3.
            var items = collection.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                Items.Insert(index + i, items[i]);
            }

            OnRangeChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index));
        }

        /// <summary>
        /// Removes items.Count items starting at index; items are the ones that stand there.
        /// </summary>
        public void RemoveRange(int index, List<T> items)
        {
            CheckReentrancy();
            for (int i = 0; i < items.Count; i++)
            {
                // Removes at the same index each time because later items shift down. With index 1
                // and three items, this removes what stood at 1, 2 and 3.
                Items.RemoveAt(index);
            }

            OnRangeChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, index));
        }

        private void OnRangeChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }
}
