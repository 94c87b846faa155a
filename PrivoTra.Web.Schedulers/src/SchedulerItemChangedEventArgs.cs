namespace PrivoTra.Web.Schedulers {
    using System;
    /// <summary>
    /// Provides data for item changed event
    /// </summary>
    public class SchedulerItemChangedEventArgs : EventArgs {
        /// <summary>
        /// Only the reason and item are passed in; every old value is a snapshot of the item's
        /// state at construction time.
        /// </summary>
        private readonly SchedulerItemChangeReason reason;
        private readonly SchedulerItem item;
        private readonly DateTime oldBegin;
        private readonly DateTime oldEnd;
        private readonly ResourceRow oldRow;
        private readonly string oldText;
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerItemChangedEventArgs"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        /// <param name="item">The item.</param>
        public SchedulerItemChangedEventArgs(SchedulerItemChangeReason reason, SchedulerItem item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            // The old begin, end, row and text are copied from the item at construction, so create
            // these args before applying the change; otherwise the "old" values will already
            // reflect the new state.
            this.reason = reason;
            this.item = item;
            this.oldBegin = item.DateBegin;
            this.oldEnd = item.DateEnd;
            this.oldRow = item.Row;
            this.oldText = item.Text;
        }
        /// <summary>
        /// Gets the reason.
        /// </summary>
        public SchedulerItemChangeReason Reason {
            get { return this.reason; }
        }
        /// <summary>
        /// Gets the item.
        /// </summary>
        public SchedulerItem Item {
            get { return this.item; }
        }
        /// <summary>
        /// Gets the old date begin.
        /// </summary>
        public DateTime OldDateBegin {
            get { return this.oldBegin; }
        }
        /// <summary>
        /// Gets the old date end.
        /// </summary>
        public DateTime OldDateEnd {
            get { return this.oldEnd; }
        }
        /// <summary>
        /// Gets the old row.
        /// </summary>
        public ResourceRow OldRow {
            get { return this.oldRow; }
        }
        /// <summary>
        /// Gets the old text.
        /// </summary>
        public string OldText {
            get { return this.oldText; }
        }
    }
}
