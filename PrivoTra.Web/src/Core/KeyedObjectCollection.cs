using System;
using System.Collections.Generic;

namespace PrivoTra.Core
{
	/// <summary>
	/// An object collection whose items are also found by a key. The key index covers AllItems
	/// (by default the collection itself; a tree collection hands in every level), is built on
	/// first lookup and dropped whenever an item comes or goes or MarkChangeKey is called. When
	/// two items share a key, the first one in AllItems wins.
	/// </summary>
	public abstract class KeyedObjectCollection<TKey, T> : ObjectCollection<T> where T : class
	{
		private Dictionary<TKey, T> map;

		protected abstract TKey GetItemKey(T item);

		protected virtual IEnumerable<T> AllItems
		{
			get { return this; }
		}

		/// <summary>
		/// Drops the key index; call it when the key of an item has changed.
		/// </summary>
		public virtual void MarkChangeKey()
		{
			map = null;
		}

		private Dictionary<TKey, T> Map
		{
			get
			{
				if (map == null)
				{
					var m = new Dictionary<TKey, T>();
					foreach (T item in AllItems)
					{
						TKey key = GetItemKey(item);
						if (key != null && !m.ContainsKey(key)) m[key] = item;
					}
					map = m;
				}
				return map;
			}
		}

		/// <summary>
		/// The item stored under the key, or null when there is none.
		/// </summary>
		public T this[TKey key]
		{
			get
			{
				T item;
				Map.TryGetValue(key, out item);
				return item;
			}
		}

		public bool Contains(TKey key)
		{
			return Map.ContainsKey(key);
		}

		/// <summary>
		/// Replaces the caller's reference with the item now stored under the same key, or with
		/// null when there is none.
		/// </summary>
		public T CheckByKey(ref T item)
		{
			if (item == null) return null;
			T found;
			Map.TryGetValue(GetItemKey(item), out found);
			return item = found;
		}

		protected override void OnInserted(int index, T item)
		{
			MarkChangeKey();
			base.OnInserted(index, item);
		}

		protected override void OnDeleting(int index, T item)
		{
			MarkChangeKey();
			base.OnDeleting(index, item);
		}
	}
}
