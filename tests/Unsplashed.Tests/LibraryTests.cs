using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AndroidX.Core.Util;
using MeltaRo;
using Xunit;

namespace Unsplashed.Tests
{
	public class LibraryTests
	{
		class Item : IComparable<Item>
		{
			public Item(int key) { Key = key; }
			public int Key;
			public int CompareTo(Item other) => Key.CompareTo(other.Key);
		}

		static SortedObservableCollection<Item> Sorted(IEnumerable<int> keys, List<NotifyCollectionChangedEventArgs> events)
		{
			var list = new SortedObservableCollection<Item>();
			list.AddRange(keys.Select(k => new Item(k)).ToList());
			// Subscribed after AddRange, so the initial fill is never recorded.
			list.CollectionChanged += (s, e) => events.Add(e);
			return list;
		}

		static void AssertSorted(SortedObservableCollection<Item> list) => Assert.Equal(list.Select(i => i.Key).OrderBy(k => k), list.Select(i => i.Key));

		[Fact]
		public void SortedCollectionStaysInOrderAsItemsAreAddedRemovedAndRekeyed()
		{
			var events = new List<NotifyCollectionChangedEventArgs>();
			var shuffled = Enumerable.Range(1, 20).OrderBy(_ => Guid.NewGuid()).ToList();
			var list = Sorted(new int[0], events);

			foreach (var key in shuffled.Take(10))
			{
				list.Add(new Item(key));
				AssertSorted(list);
			}
			var inRange = Sorted(shuffled, events);
			// These are the ten single Adds above; the second list's fill comes before its
			// handler, so it adds none.
			Assert.Equal(10, events.Count);
			AssertSorted(inRange);

			list.AddRange(shuffled.Skip(10).Select(k => new Item(k)).ToList());
			Assert.Equal(Enumerable.Range(1, 20), list.Select(i => i.Key));
			events.Clear();
			// Keys 1, 20 and 6: no two are adjacent, so there are three separate removals.
			list.RemoveRange(new[] { list[0], list[19], list[5] });
			Assert.Equal(3, events.Count);
			AssertSorted(list);

			events.Clear();
			// 17 items remain; key 50 sends the first one to the end, where it is list[16], and
			// key 0 brings it back to the front: two moves.
			list[0].Key = 50;
			list.RearrangeItem(list[0]);
			list[16].Key = 0;
			list.RearrangeItem(list[16]);
			Assert.All(events, e => Assert.Equal(NotifyCollectionChangedAction.Move, e.Action));
			Assert.Equal(2, events.Count);
			AssertSorted(list);
			// Positions belong to the collection, so placing an item by index throws.
			Assert.Throws<NotSupportedException>(() => list.Insert(0, new Item(1)));
			Assert.Throws<NotSupportedException>(() => list.Move(0, 1));
			Assert.Throws<NotSupportedException>(() => list[0] = new Item(1));
		}

		[Fact]
		public void AddFindsTheSortedPlaceAtTheEdgesAmongEqualKeysAndInAWideList()
		{
			var events = new List<NotifyCollectionChangedEventArgs>();
			var list = Sorted(new[] { 10, 20, 20, 30 }, events);
			list.Add(new Item(5));
			list.Add(new Item(40));
			list.Add(new Item(20));
			Assert.Equal(new[] { 5, 10, 20, 20, 20, 30, 40 }, list.Select(i => i.Key));
			// 5 goes in at index 0, and 40 at index 5, after the five keys then held.
			Assert.Equal(new[] { 0, 5 }, events.Take(2).Select(e => e.NewStartingIndex));

			var random = new Random(7);
			var wide = Sorted(new int[0], events);
			// Seed 7 keeps the run repeatable; keys under 100 force many ties among 300 items.
			for (int i = 0; i < 300; i++)
				wide.Add(new Item(random.Next(100)));
			AssertSorted(wide);
		}

		[Fact]
		public void RemoveRangeRemovesFoundItemsInMergedRunsFromTheEnd()
		{
			var events = new List<NotifyCollectionChangedEventArgs>();
			var list = Sorted(Enumerable.Range(1, 10), events);

			// Key 42 is not in the list and is skipped. Removal runs from the end, so lower
			// indexes stay valid: key 8 at index 7 first, then 2, 3 and 4 as one run at index 1.
			list.RemoveRange(new[] { list[7], list[1], list[2], list[3], new Item(42) });

			Assert.Equal(new[] { 1, 5, 6, 7, 9, 10 }, list.Select(i => i.Key));
			Assert.Equal(new[] { 7, 1 }, events.Select(e => e.OldStartingIndex));
			Assert.Equal(new[] { 2, 3, 4 }, events[1].OldItems.Cast<Item>().Select(i => i.Key));
		}

		[Fact]
		public void RearrangeItemMovesForwardAndBackwardOnlyWhenOutOfPlace()
		{
			var events = new List<NotifyCollectionChangedEventArgs>();
			var list = Sorted(Enumerable.Range(1, 5), events);

			// 1, 3, 3, 4, 5 is still in order, so nothing moves.
			list[1].Key = 3;
			list.RearrangeItem(list[1]);
			Assert.Empty(events);
			// 10 moves from index 1 to 4; that item, set to 0, then moves from 4 to 0.
			list[1].Key = 10;
			list.RearrangeItem(list[1]);
			list[4].Key = 0;
			list.RearrangeItem(list[4]);

			Assert.Equal(new[] { (1, 4), (4, 0) }, events.Select(e => (e.OldStartingIndex, e.NewStartingIndex)));
			Assert.Equal(new[] { 0, 1, 3, 4, 5 }, list.Select(i => i.Key));
		}

		[Fact]
		public void ListenersPassOnDatesAndClicks()
		{
			var picked = new List<DateTime>();
			var listener = new DatePickerResultListener((from, to) => picked.AddRange(new[] { from, to }));
			// Milliseconds since 1970 UTC; the two values are 86,400,000 ms, one day, apart.
			listener.OnPositiveButtonClick(new Pair(1_700_000_000_000L, 1_700_086_400_000L));
			// A single value, not a Pair, gives that day and a default end.
			listener.OnPositiveButtonClick(1_700_000_000_000L);
			var clicked = false;
			new DefaultClickListener(() => clicked = true).OnClick(null);

			var day = new DateTime(2023, 11, 14, 22, 13, 20);
			Assert.Equal(new[] { day, day.AddDays(1), day, default }, picked);
			// The UTC clock reading is kept as is, without conversion to local time.
			Assert.Equal(DateTimeKind.Unspecified, picked[0].Kind);
			Assert.True(clicked);
		}

		[Fact]
		public void ClearIconShowsWhileFocusedWithTextAndATouchOnItEmptiesTheSearchTerm()
		{
			var phone = new Phone();
			// x 970 lies within 48 px of the right edge of the 1000 px wide view; x 500 does not.
			var screens = phone.Start("dialog negative", "type searchTerm sea", "touch searchTerm 500 60", "tap contentFilter", "type searchTerm sea", "touch searchTerm 970 60");

			Assert.Equal("\"\"", Phone.View(screens[1], "searchTerm"));
			Assert.Equal("\"sea\" [abc_ic_clear_material at right] (focused)", Phone.View(screens[2], "searchTerm"));
			Assert.Equal("\"sea\" [abc_ic_clear_material at right] (focused)", Phone.View(screens[3], "searchTerm"));
			// Focus leaving the field hides the icon, though the text stays.
			Assert.Equal("\"sea\"", Phone.View(screens[4], "searchTerm"));
			Assert.Equal("\"\" (focused)", Phone.View(screens[6], "searchTerm"));
			Assert.Equal(string.Empty, phone.Preference("searchTerm"));
		}
	}
}
