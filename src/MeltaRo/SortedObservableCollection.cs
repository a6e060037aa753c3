/*
 * Keeps comparable items in ascending order as they are added, rearranged or removed, while the
 * observable base raises the change notifications. Single inserts go through the overridden
 * InsertItem, which finds the position with a binary search (Compare). Once a range is three or
 * fewer slots wide, that search switches to a linear scan (SearchIndexByIteration). RearrangeItem
 * runs the same search with the item's own slot skipped, for an item whose sort key has changed.
 * Batch adds and removes group items by position, so each contiguous run goes to the base range
 * methods in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaRo
{
    public class SortedObservableCollection<T> : ObservableRangeCollection<T> where T : IComparable<T>
    {
        private const string _ErrorMessage = "Inserting and moving an item using an explicit index are not support by sorted observable collection";

        /// <summary>
        /// Repositions an item whose sort key has changed; nothing happens for null or when fewer
        /// than two items exist.
        /// </summary>
        public void RearrangeItem(T item)
        {
            if (item == null || Count < 2)
            {
                return;
            }

            int currIndex = IndexOf(item);
            int newIndex = Compare(item, 0, Count - 1, currIndex);
            // newIndex is the slot the item belongs before, found with its own slot ignored;
            // currIndex or currIndex + 1 means its neighbours already bracket it.
            if (currIndex == newIndex || currIndex == newIndex - 1)
            {
                return;
            }

            // When moving forward, removing the item shifts later items down one, hence minus one.
            // For [1,8,3,5] with 8 at index 1, the search returns 4, so Move(1,3) gives [1,3,5,8].
            base.Move(currIndex, newIndex > currIndex ? newIndex - 1 : newIndex);
        }

        /// <summary>
        /// The requested index is ignored, so Add and any other path that reaches here put the item
        /// at its sorted position.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            index = Compare(item, 0, Count - 1);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Returns the index the item should be inserted before; on an equal element it returns
        /// that element's index, and an empty list (highIndex -1) gives 0. For [1,3,5,7,9] and 6:
        /// the middle value 5 is smaller, so the scan of 2..4 stops at 7, giving 3.
        /// </summary>
        private int Compare(T item, int lowIndex, int highIndex, int? ignoreIndex = null)
        {
            if (highIndex == -1)
            {
                return 0;
            }

            int currIndex = (lowIndex + highIndex) / 2;
            // If the middle is the ignored slot, the next item is compared instead.
            int index = ignoreIndex == currIndex ? currIndex + 1 : currIndex;
            int res = item.CompareTo(this[index]);
            if (res < 0)
            {
                currIndex = currIndex == ignoreIndex ? currIndex + 1 : currIndex;
                if (currIndex - lowIndex < 3)
                {
                    return SearchIndexByIteration(lowIndex, currIndex, item, ignoreIndex);
                }

                return Compare(item, lowIndex, currIndex, ignoreIndex);
            }

            if (res > 0)
            {
                if (highIndex - currIndex < 3)
                {
                    return SearchIndexByIteration(currIndex, highIndex, item, ignoreIndex);
                }

                return Compare(item, currIndex, highIndex, ignoreIndex);
            }

            return currIndex;
        }

        /// <summary>
        /// Returns the first index in range holding a greater item, skipping the ignored slot, or
        /// Count to append.
        /// </summary>
        private int SearchIndexByIteration(int lowIndex, int highIndex, T item, int? ignoreIndex = null)
        {
            for (int i = lowIndex; i <= highIndex; i++)
            {
                if (ignoreIndex != i && item.CompareTo(this[i]) < 0)
                {
                    return i;
                }
            }

            return Count;
        }

        public override void AddRange(IEnumerable<T> collection)
        {
            if (collection is ICollection<T> ic)
            {
                if (ic.Count == 0)
                {
                    return;
                }
            }
            else if (!collection.Any())
            {
                return;
            }

            CheckReentrancy();

            if (Count == 0)
            {
                InsertRange(0, collection.OrderBy(x => x).ToList());
                return;
            }

            // OrderBy buffers every group before the first insert, so each key is a position in
            // the original list; index adds the items inserted earlier. For [2,6] plus {7,1,3,4},
            // the groups 0:[1], 1:[3,4] and 2:[7] go in at 0, 2 and 5.
            var groups = collection.GroupBy(x => Compare(x, 0, Count - 1)).OrderBy(x => x.Key);
            int index = 0;
            foreach (var group in groups)
            {
                var orderedGroup = group.OrderBy(x => x).ToList();
                InsertRange(group.Key + index, orderedGroup);
                index += orderedGroup.Count;
            }
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (Count == 0)
            {
                return;
            }
            else if (collection is ICollection<T> ic)
            {
                if (ic.Count == 0)
                {
                    return;
                }
                else if (ic.Count == 1)
                {
                    using (var enumerator = ic.GetEnumerator())
                    {
                        enumerator.MoveNext();
                        Remove(enumerator.Current);
                    }

                    return;
                }
            }
            else if (!collection.Any())
            {
                return;
            }

            CheckReentrancy();

            var dict = new Dictionary<int, List<T>>();

            // Unfound items (-1) are dropped, and consecutive indices merge into runs keyed by
            // their start, so 2,3,5 become runs at 2 and 5. The first group sees a default pair
            // with a null Value.
            var groups = collection.GroupBy(x => IndexOf(x)).Where(x => x.Key != -1).OrderBy(x => x.Key);
            foreach (var group in groups)
            {
                var last = dict.LastOrDefault();
                var value = last.Value;
                if (value != null && last.Key + value.Count == group.Key)
                {
                    value.AddRange(group);
                }
                else
                {
                    dict[group.Key] = group.ToList();
                }
            }


            // Removing later runs first keeps earlier start indices valid.
            foreach (var grp in dict.Reverse())
            {
                RemoveRange(grp.Key, grp.Value);
            }
        }

        [Obsolete(_ErrorMessage)]
        protected override void SetItem(int index, T item)
        {
            throw new NotSupportedException(_ErrorMessage);
        }

        /// <summary>
        /// Hiding with new does not stop Insert through a Collection&lt;T&gt; reference; that call
        /// reaches InsertItem and is sorted.
        /// </summary>
        [Obsolete(_ErrorMessage)]
        public new void Insert(int index, T item)
        {
            throw new NotSupportedException(_ErrorMessage);
        }

        [Obsolete(_ErrorMessage)]
        public new void Move(int oldIndex, int newIndex)
        {
            throw new NotSupportedException(_ErrorMessage);
        }
    }
}
