namespace PrivoTra.Web.Schedulers {
    using System;
    using System.Web.UI.WebControls;
    /// <summary>
    /// Provides data for ResourceColumnWidthChanged
    /// </summary>
    [JSDoc(
        CsType = "System.Object",
        Mutable = false
    )]
    public class ResourceColumnWidthChangedEventArgs: EventArgs {
        /// <summary>
        /// The column must not be null, because its current width is captured as the old width.
        /// </summary>
        private readonly ResourceColumn column;
        private readonly Unit oldWidth;
        private readonly Unit newWidth;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceColumnWidthChangedEventArgs"/> class.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="newWidth">The new width.</param>
        public ResourceColumnWidthChangedEventArgs(ResourceColumn column, Unit newWidth) {
            if (column == null) {
                throw new ArgumentNullException("column");
            }
            // OldWidth is read from the column when the args are built, so the args must be
            // created before the column's Width is updated or both widths will match.
            this.column = column;
            this.oldWidth = column.Width;
            this.newWidth = newWidth;
        }
        /// <summary>
        /// Gets the column.
        /// </summary>
        [JSDoc(Alias = "Column", Mutable = false)]
        public ResourceColumn Column {
            get { return this.column; }
        }
        /// <summary>
        /// Gets the new width.
        /// </summary>
        [JSDoc(Alias = "NewWidth", CsType = "System.Web.UI.WebControls.Unit", Mutable = false)]
        public Unit NewWidth {
            get { return this.newWidth; }
        }
        /// <summary>
        /// Gets the old width.
        /// </summary>
        public Unit OldWidth {
            get { return this.oldWidth; }
        }
    }
}
