using System;
using System.Collections.Generic;

namespace PrivoTra.Core
{
	/// <summary>
	/// Places items that span a time range into lanes so that items sharing a lane never overlap
	/// (ranges are half-open). A lane holds items of one layer only. Each item gets its lane index
	/// and the number of lanes used by the group of items it overlaps with, directly or through
	/// others.
	/// </summary>
	public class SlotAllocator<T>
	{
		public sealed class Slot
		{
			public T Item;
			public int Layer;
			public DateTime From, To;
			public int Index;
			public int Count;
		}

		private readonly List<Slot> slots = new List<Slot>();
		private bool allocated;
		private int maxCount;

		/// <summary>
		/// When true, lanes are given in the order the items were added; otherwise by their start.
		/// </summary>
		public bool KeepSortOrder;

		public void AddItem(T item, int layer, DateTime from, DateTime to)
		{
			slots.Add(new Slot { Item = item, Layer = layer, From = from, To = to });
			allocated = false;
		}

		public IList<Slot> Items
		{
			get { allocate(); return slots; }
		}

		public int MaxCount
		{
			get { allocate(); return maxCount; }
		}

		private static int CompareFrom(Slot x, Slot y)
		{
			return x.From.CompareTo(y.From);
		}

		private void allocate()
		{
			if (allocated) return;
			allocated = true;
			var order = new List<Slot>(slots);
			if (!KeepSortOrder) sortStable(order);
			var lanes = new List<List<Slot>>();
			foreach (Slot slot in order)
			{
				int i = 0;
				for (; i < lanes.Count; i++)
				{
					if (lanes[i][0].Layer != slot.Layer) continue;
					bool free = true;
					foreach (Slot other in lanes[i])
						if (other.From < slot.To && slot.From < other.To) { free = false; break; }
					if (free) break;
				}
				if (i == lanes.Count) lanes.Add(new List<Slot>());
				lanes[i].Add(slot);
				slot.Index = i;
			}
			// Groups of items overlapping one another share the lane count of the group.
			sortStable(order);
			maxCount = 0;
			for (int start = 0; start < order.Count; )
			{
				DateTime end = order[start].To;
				int count = order[start].Index + 1, stop = start + 1;
				for (; stop < order.Count && order[stop].From < end; stop++)
				{
					if (order[stop].To > end) end = order[stop].To;
					count = Math.Max(count, order[stop].Index + 1);
				}
				for (int i = start; i < stop; i++) order[i].Count = count;
				maxCount = Math.Max(maxCount, count);
				start = stop;
			}
		}

		private static void sortStable(List<Slot> list)
		{
			var keyed = new List<KeyValuePair<int, Slot>>();
			for (int i = 0; i < list.Count; i++) keyed.Add(new KeyValuePair<int, Slot>(i, list[i]));
			keyed.Sort(delegate(KeyValuePair<int, Slot> x, KeyValuePair<int, Slot> y)
			{
				int c = CompareFrom(x.Value, y.Value);
				return c != 0 ? c : x.Key.CompareTo(y.Key);
			});
			for (int i = 0; i < list.Count; i++) list[i] = keyed[i].Value;
		}
	}
}
