/*
 * Holds the items of one ResourceRow and keeps each item's row back-reference in step. It drops
 * the scheduler-wide item index whenever an item is added or removed. Its overlap queries test
 * this row's items and, on request, those of all descendant rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using PrivoTra.Core;
using PrivoTra.Web.Schedulers.Properties;

namespace PrivoTra.Web.Schedulers {
	[ParseChildren( false )]
	public class SchedulerItemCollection : ObjectCollection<SchedulerItem> {
		/// <summary>
		/// Owning row, set at construction. The insert and delete hooks read its Scheduler, so a
		/// null row would make them throw.
		/// </summary>
		private readonly ResourceRow row;

		[DebuggerStepThrough]
		internal SchedulerItemCollection( ResourceRow row ) {
			this.row = row;
		}

		protected override void OnInserted( int index, SchedulerItem item ) {
			item.row = row;
			if( row.Scheduler != null ) row.Scheduler.Items.Resync();
			base.OnInserted( index, item );
		}

		protected override void OnDeleting( int index, SchedulerItem item ) {
			Scheduler scheduler = row.Scheduler;
			if( scheduler != null ) scheduler.Items.Resync();
			item.row = null;
			base.OnDeleting( index, item );
		}

		public IEnumerable<SchedulerItem> GetOverlapped( DateTime start, DateTime end, bool withChildren, SchedulerItem excludeItem ) {
			// Spans are half-open: an item from 9:00 to 10:00 does not overlap a query from 10:00
			// to 11:00, because DateEnd > start fails at equality. excludeItem is compared by
			// reference, so an item can be left out of its own check.
			foreach( SchedulerItem item in this ) if( !object.ReferenceEquals( item, excludeItem ) && item.DateEnd > start && item.DateBegin < end ) yield return item;
			if( !withChildren ) yield break;

			// Child items come after this row's own items. The sequence is lazy, so rows are
			// walked only as far as the caller enumerates.
			foreach( ResourceRow childRow in row.ChildRows.AllWithChildren ) foreach( SchedulerItem childItem in childRow.Items ) if( !object.ReferenceEquals( childItem, excludeItem ) && childItem.DateEnd > start && childItem.DateBegin < end ) yield return childItem;
		}

		[DebuggerStepThrough]
		public IEnumerable<SchedulerItem> GetOverlapped( DateTime start, DateTime end, bool withChildren ) {
			return GetOverlapped( start, end, withChildren, null );
		}

		public bool IsOverlapped( DateTime start, DateTime end, bool withChildren, SchedulerItem excludeItem ) {
			// Returns at the first yielded item, so the lazy sequence stops without scanning
			// further rows.
			foreach( SchedulerItem item in this.GetOverlapped( start, end, withChildren, excludeItem ) ) return true;
			return false;
		}

		[DebuggerStepThrough]
		public bool IsOverlapped( DateTime start, DateTime end, bool withChildren ) {
			return IsOverlapped( start, end, withChildren, null );
		}
	}
}
