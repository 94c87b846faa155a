using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrivoTra.Core
{
	/// <summary>
	/// A list of objects that tells derived collections about every item that comes in or goes
	/// out: OnInserted runs after an item is placed, OnDeleting before it is taken away.
	/// </summary>
	public class ObjectCollection<T> : Collection<T>
	{
		protected virtual void OnInserted(int index, T item)
		{
		}

		protected virtual void OnDeleting(int index, T item)
		{
		}

		public void AddRange(IEnumerable<T> items)
		{
			foreach (T item in items)
				Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			OnInserted(index, item);
		}

		protected override void RemoveItem(int index)
		{
			OnDeleting(index, this[index]);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, T item)
		{
			OnDeleting(index, this[index]);
			base.SetItem(index, item);
			OnInserted(index, item);
		}

		protected override void ClearItems()
		{
			for (int i = Count; --i >= 0; )
				OnDeleting(i, this[i]);
			base.ClearItems();
		}
	}
}
