/*
 * Presents every SchedulerItem of the scheduler, gathered from all rows including nested ones, as
 * one read-only list with lookups by position, by reference and by ItemID. The flat list and the
 * ItemID-to-index map are built lazily on first use and discarded by Resync. The per-row
 * collections and the ItemID setter call Resync whenever items change, so each read reflects the
 * rows as they stood at the last rebuild. Every mutating interface member throws
 * NotSupportedException; items are added and removed through each row's own collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using PrivoTra.Web.Schedulers.Properties;

namespace PrivoTra.Web.Schedulers {
	public sealed class SchedulerItemMainCollection : IList<SchedulerItem>, IList, ICollection {

		/// <summary>
		/// Source of the rows walked when the list is rebuilt.
		/// </summary>
		private readonly Scheduler	scheduler;
		/// <summary>
		/// Maps each non-empty ItemID to its index in list; null means it must be rebuilt.
		/// </summary>
		private Dictionary<string, int> map;
		/// <summary>
		/// All items in the order Rows.AllWithChildren yields the rows, then in item order within
		/// each row; null means it must be rebuilt.
		/// </summary>
		private List<SchedulerItem> list;

		[DebuggerStepThrough]
		public SchedulerItemMainCollection(Scheduler scheduler) {
			this.scheduler = scheduler;
		}

		/// <summary>
		/// Re-calculates a table of items.
		/// </summary>
		internal void Resync() {
			// Only the references are dropped, so an enumeration already running continues over
			// the old list. The next access rebuilds both caches.
			this.map = null;
			this.list = null;
		}

		/// <summary>
		/// Checks whether list is empty and creates it.
		/// </summary>
		private void CheckList() {
			if( this.list == null ) {
				this.list = new List<SchedulerItem>();

				// row.items is read directly and skipped when null, so a row whose item collection
				// was never created adds nothing.
				foreach( ResourceRow row in scheduler.Rows.AllWithChildren ) {
					if( row.items != null ) this.list.AddRange( row.items );
				}
			}
		}

		/// <summary>
		/// Checks whether map is empty and creates it.
		/// </summary>
		private void CheckMap() {
			if( this.map == null ) {
				this.CheckList();
				this.map = new Dictionary<string, int>();
				// Walking from the end means the earliest index wins when IDs repeat. For IDs "a",
				// "b", "a" at 0-2, "a" is first set to 2 and then overwritten with 0. Items with
				// an empty ItemID are not indexed and cannot be found by ID.
				for( int i = this.list.Count; (--i) >= 0; ) if( !String.IsNullOrEmpty( this.list[i].ItemID ) ) this.map[this.list[i].ItemID] = i;
			}
		}

		public int IndexOf( string id ) {
			this.CheckMap();

			int i;
			// Returns -1 when the ID is absent; a null id makes the dictionary throw
			// ArgumentNullException.
			if( this.map.TryGetValue( id, out i ) ) return i;
			else return -1;
		}

		public bool Contains( string id ) {
			this.CheckMap();
			return this.map.ContainsKey( id );
		}

		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		public SchedulerItem this[string id] {

			get { return this.GetValue( id, true ); }
		}

		/// <summary>
		/// With throwError false, a missing ID yields null instead of an ArgumentException built
		/// from the resource message.
		/// </summary>
		public SchedulerItem GetValue( string id, bool throwError ) {
			this.CheckMap();

			int i;
			if( this.map.TryGetValue( id, out i ) ) return this.list[i];
			else if( throwError ) throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Resources.ExKeyedObjectNotFound, id ) );
			else return null;
		}

		/// <summary>
		/// Replaces the caller's reference with the item now registered under the same ItemID, or
		/// with null when there is none, and returns that value. A null argument stays null.
		/// </summary>
		public SchedulerItem CheckByKey( ref SchedulerItem schedulerItem ) {
			if( schedulerItem == null ) return null;
			return schedulerItem = this.GetValue( schedulerItem.ItemID, false );
		}

		/// <summary>
		/// Searches the flat list using default equality, which SchedulerItem leaves as reference
		/// equality.
		/// </summary>
		public int IndexOf( SchedulerItem item ) {
			this.CheckList();
			return this.list.IndexOf( item );
		}

		[DebuggerStepThrough]
		void IList<SchedulerItem>.Insert( int index, SchedulerItem item ) {
			throw new NotSupportedException();
		}

		[DebuggerStepThrough]
		void IList<SchedulerItem>.RemoveAt( int index ) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// The index is into the flat list, so it holds only until the next Resync rebuilds that
		/// list.
		/// </summary>
		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		public SchedulerItem this[int index] {
			get {
				this.CheckList();
				return this.list[index];
			}
			set {
				throw new NotSupportedException();
			}
		}

		[DebuggerStepThrough]
		void ICollection<SchedulerItem>.Add( SchedulerItem item ) {
			throw new NotSupportedException();
		}

		[DebuggerStepThrough]
		void ICollection<SchedulerItem>.Clear() {
			throw new NotSupportedException();
		}

		public bool Contains( SchedulerItem item ) {
			this.CheckList();
			return this.list.Contains( item );
		}

		public void CopyTo( SchedulerItem[] array, int arrayIndex ) {
			this.CheckList();
			this.list.CopyTo( array, arrayIndex );
		}

		public int Count {
			get {
				this.CheckList();
				return this.list.Count;
			}
		}

		public bool IsReadOnly {
			get { return true; }
		}

		[DebuggerStepThrough]
		bool ICollection<SchedulerItem>.Remove( SchedulerItem item ) {
			throw new NotSupportedException();
		}

		[DebuggerStepThrough]
		public IEnumerator<SchedulerItem> GetEnumerator() {
			this.CheckList();
			return this.list.GetEnumerator();
		}

		[DebuggerStepThrough]
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		[DebuggerStepThrough]
		int IList.Add( object value ) {
			throw new NotSupportedException();
		}

		[DebuggerStepThrough]
		void IList.Clear() {
			throw new NotSupportedException();
		}

		/// <summary>
		/// The cast throws InvalidCastException for a value that is not a SchedulerItem; null
		/// passes through and is searched for.
		/// </summary>
		[DebuggerStepThrough]
		bool IList.Contains( object value ) {
			return this.Contains( ( SchedulerItem )value );
		}

		[DebuggerStepThrough]
		int IList.IndexOf( object value ) {
			return this.IndexOf( ( SchedulerItem )value );
		}

		[DebuggerStepThrough]
		void IList.Insert( int index, object value ) {
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize {
			get { return true; }
		}

		[DebuggerStepThrough]
		void IList.Remove( object value ) {
			throw new NotSupportedException();
		}

		[DebuggerStepThrough]
		void IList.RemoveAt( int index ) {
			throw new NotSupportedException();
		}

		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		object IList.this[int index] {
			get {
				return this[index];
			}
			set {
				throw new NotSupportedException();
			}
		}

		[DebuggerStepThrough]
		void ICollection.CopyTo( Array array, int index ) {
			this.CheckList();
			( ( ICollection )this.list ).CopyTo( array, index );
		}

		bool ICollection.IsSynchronized {
			get {
				this.CheckList();
				return ( ( ICollection )this.list ).IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				this.CheckList();
				return ( ( ICollection )this.list ).SyncRoot;
			}
		}

		/// <summary>
		/// Uses the same half-open rule as the per-row queries: an item ending exactly at start, or
		/// beginning exactly at end, is not returned.
		/// </summary>
		public IEnumerable<SchedulerItem> GetOverlapped( DateTime start, DateTime end, SchedulerItem excludeItem ) {
			foreach( SchedulerItem item in this ) if( !object.ReferenceEquals( item, excludeItem ) && item.DateEnd > start && item.DateBegin < end ) yield return item;
		}

		public IEnumerable<SchedulerItem> GetOverlapped( DateTime start, DateTime end ) {
			foreach( SchedulerItem item in this ) if( item.DateEnd > start && item.DateBegin < end ) yield return item;
		}

		/// <summary>
		/// Stops at the first overlapping item instead of collecting them all.
		/// </summary>
		public bool IsOverlapped( DateTime start, DateTime end, SchedulerItem excludeItem ) {
			foreach( SchedulerItem item in this ) if( !object.ReferenceEquals( item, excludeItem ) && item.DateEnd > start && item.DateBegin < end ) return true;
			return false;
		}

		public bool IsOverlapped( DateTime start, DateTime end ) {
			foreach( SchedulerItem item in this ) if( item.DateEnd > start && item.DateBegin < end ) return true;
			return false;
		}

	}
}
