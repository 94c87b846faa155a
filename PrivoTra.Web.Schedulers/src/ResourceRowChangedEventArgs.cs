namespace PrivoTra.Web.Schedulers {
    using System;
    /// <summary>
    /// Provides data for ResourceRowChanged event
    /// </summary>
    public class ResourceRowChangedEventArgs: EventArgs {
        private readonly ResourceRowChangeReason reason;
        private readonly ResourceRow row;
        private readonly ResourceColumn column;
        private readonly string oldText;
        private readonly bool oldExpanded;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceRowChangedEventArgs"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public ResourceRowChangedEventArgs(ResourceRowChangeReason reason, ResourceRow row, ResourceColumn column) {
            if (row == null) {
                throw new ArgumentNullException("row");
            }
            this.column = column;
            this.row = row;
            // With no column there is no cell text to record, so OldText stays null.
            if (column != null) {
                this.oldText = row.GetText(column.DataIndex);
            }
            // The old text and expanded state are snapshots taken at construction, so build these
            // args before the row changes.
            this.oldExpanded = row.Expanded;
            this.reason = reason;
        }
        /// <summary>
        /// Gets the reason.
        /// </summary>
        public ResourceRowChangeReason Reason {
            get {
                return this.reason;
            }
        }
        /// <summary>
        /// Gets the column.
        /// </summary>
        public ResourceColumn Column {
            get { return this.column; }
        }
        /// <summary>
        /// Gets the row.
        /// </summary>
        public ResourceRow Row {
            get { return this.row; }
        }
        /// <summary>
        /// Gets the old text.
        /// </summary>
        public string OldText {
            get {
                return this.oldText;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the row is expanded.
        /// </summary>
        public bool OldExpanded {
            get {
                return this.oldExpanded;
            }
        }
    }

}
