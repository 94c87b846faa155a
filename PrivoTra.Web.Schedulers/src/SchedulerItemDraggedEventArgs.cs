namespace PrivoTra.Web.Schedulers {
    using System;
    using System.Web.UI.WebControls;
    using System.ComponentModel;
    /// <summary>
    /// Provides data for ItemDragged event
    /// </summary>
    [JSDoc(
        CsType = "System.Object",
        Mutable = false
    )]
    public class SchedulerItemDraggedEventArgs: CancelEventArgs {
        /// <summary>
        /// DraggingItem and Item are both exported under the script alias "Item", and both are
        /// required to be non-null.
        /// </summary>
        private readonly SchedulerItemChangeMode mode;
        private readonly SchedulerItem draggingItem;
        private readonly SchedulerItem item;
        private readonly DateTime oldBegin;
        private readonly DateTime oldEnd;
        private DateTime newBegin;
        private DateTime newEnd;
        private readonly ResourceRow oldRow;
        private ResourceRow newRow;
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerItemDraggedEventArgs"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="draggingItem">The item.</param>
        /// <param name="item">The item.</param>
        /// <param name="oldBegin">The old begin.</param>
        /// <param name="oldEnd">The old end.</param>
        /// <param name="oldRow">The old row.</param>
        /// <param name="newBegin">The new begin.</param>
        /// <param name="newEnd">The new end.</param>
        /// <param name="newRow">The new row.</param>
        public SchedulerItemDraggedEventArgs(
            SchedulerItemChangeMode mode, SchedulerItem draggingItem, SchedulerItem item, 
            DateTime oldBegin, DateTime oldEnd, ResourceRow oldRow, DateTime newBegin, DateTime newEnd, ResourceRow newRow) {
            // Both rows are required while the mode is not, so handlers can read OldRow and NewRow
            // without null checks.
            if (draggingItem == null) {
                throw new ArgumentNullException("draggingItem");
            }
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            if (oldRow == null) {
                throw new ArgumentNullException("oldRow");
            }
            if (newRow == null) {
                throw new ArgumentNullException("newRow");
            }
            // Only the new begin, end and row are mutable; a handler can redirect the drop by
            // changing them, while the old values stay fixed as the drag's starting point.
            this.mode = mode;
            this.draggingItem = draggingItem;
            this.item = item;
            this.oldBegin = oldBegin;
            this.oldEnd = oldEnd;
            this.newBegin = newBegin;
            this.newEnd = newEnd;
            this.oldRow = oldRow;
            this.newRow = newRow;
        }
        /// <summary>
        /// Gets the mode
        /// </summary>
        [JSDoc(CsType = "PrivoTra.Web.Schedulers.SchedulerItemChangeMode", Mutable = false)]
        public SchedulerItemChangeMode Mode {
            get { return this.mode; }
        }
        /// <summary>
        /// Gets the item being dragged
        /// </summary>
        [JSDoc(Alias="Item", Mutable = false)]
        public SchedulerItem DraggingItem {
            get { return this.draggingItem; }
        }
        /// <summary>
        /// Gets the item
        /// </summary>
        [JSDoc(Alias = "Item", Mutable = false)]
        public SchedulerItem Item {
            get { return this.item; }
        }
        /// <summary>
        /// Gets the old begin.
        /// </summary>
        [JSDoc(CsType = "System.DateTime", Mutable = false)]
        public DateTime OldBegin {
            get { return this.oldBegin; }
        }
        /// <summary>
        /// Gets the old end.
        /// </summary>
        [JSDoc(Alias = "OldEnd", Mutable = false)]
        public DateTime OldEnd {
            get { return this.oldEnd; }
        }
        /// <summary>
        /// Gets the old row.
        /// </summary>
        [JSDoc(Alias = "OldRow", Mutable = false)]
        public ResourceRow OldRow {
            get { return this.oldRow; }
        }
        /// <summary>
        /// Gets the new begin.
        /// </summary>
        [JSDoc(CsType = "System.DateTime")]
        public DateTime NewBegin {
            // A handler may adjust the target time; nothing here checks that NewBegin stays before
            // NewEnd.
            get { return this.newBegin; }
            set { this.newBegin = value; }
        }
        /// <summary>
        /// Gets the new end.
        /// </summary>
        [JSDoc(CsType = "System.DateTime")]
        public DateTime NewEnd {
            get { return this.newEnd; }
            set { this.newEnd = value; }
        }
        /// <summary>
        /// Gets the new row.
        /// </summary>
        [JSDoc(CsType = "System.Object", Mutable = false)]
        public ResourceRow NewRow {
            // The setter accepts null even though the constructor rejects a null row, so handlers
            // must keep the value non-null themselves.
            get { return this.newRow; }
            set { this.newRow = value; }
        }
    }

}
