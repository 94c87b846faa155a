namespace PrivoTra.Web.Schedulers {
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Provides data for ResourceRowExpanded event
    /// <seealso cref="Schedulers.ResourceRow.ExpandedChanged"/>
    /// </summary>
    [JSDoc(
        CsType = "System.Object",
        Mutable = false
    )]
    public class ResourceRowExpandedChangedEventArgs: CancelEventArgs {
        private readonly ResourceRow row;
        private readonly bool oldExpanded;
        private bool newExpanded;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceRowExpandedChangedEventArgs"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public ResourceRowExpandedChangedEventArgs(ResourceRow row, bool newExpanded) {
            if (row == null) {
                throw new ArgumentNullException("row");
            }
            this.row = row;
            // OldExpanded is read from the row now, so create the args before the row's Expanded
            // value is changed. Handlers may rewrite NewExpanded or cancel the change.
            this.newExpanded = newExpanded;
            this.oldExpanded = row.Expanded;
        }
        /// <summary>
        /// Gets the row.
        /// </summary>
        [JSDoc(Alias = "Row", Mutable = false)]
        public ResourceRow Row {
            get { return this.row; }
        }
        /// <summary>
        /// Gets a value indicating whether the row is expanded.
        /// </summary>
        [JSDoc(Alias = "NewExpanded")]
        public bool NewExpanded {
            get {
                return this.newExpanded;
            }
            set {
                this.newExpanded = value;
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
