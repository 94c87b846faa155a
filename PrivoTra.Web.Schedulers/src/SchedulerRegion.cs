/*
 * Describes a rectangle on the scheduler's time line, bounded in time by DateBegin and DateEnd and
 * vertically by FirstRow and LastRow, where DateTime.MinValue or null leaves a side open. Column
 * positions come from the dates through the owning Scheduler, so reading or writing them needs the
 * internal scheduler field set first. Each row side is held either as a row object or as a
 * ResourceID string, and the ID is swapped for the row when FirstRow or LastRow is read and the ID
 * is found. An internal constructor builds temporary regions from fixed column positions and a
 * back color, and the nested attribute serializes their Temporary flag.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.ComponentModel;
using System.Globalization;
using PrivoTra.Web.Schedulers.Design;
using PrivoTra.Web.Serialization;
using PrivoTra.Web.Schedulers.Properties;

namespace PrivoTra.Web.Schedulers
{
    /// <summary>
    /// SchedulerRegion represents a rectangular region on the time-line between two dates
    /// and resource rows
    /// </summary>
    [JSDoc(
        Alias = "Rect",
        CsType = "PrivoTra.Web.Schedulers.SchedulerRegion, PrivoTra.Web.Schedulers")]
    [SchedulerRegion.MySerializable]
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [ParseChildren(true)]
    public class SchedulerRegion: IFormattable
    {
        /// <summary>
        /// Owner used for date-to-column conversion and for looking up rows by ID; this class only
        /// reads it, so it is assigned from elsewhere in the assembly.
        /// </summary>
        internal Scheduler scheduler;
        /// <summary>
        /// Set only by the column-based constructor and exposed to script as Temporary.
        /// </summary>
        private bool temporary;
        [JScriptSerializable(InnerValues=true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Category("Appearance")]
        [Description("Determines a style to be used when displaying an object in a control.")]
        [NotifyParentProperty(true)]
        public RegionInfo Style
        {
            // Created lazily as RegionInfo(true) on first read. While the owning scheduler is
            // serializing, a missing style stays null, so reading the property then does not
            // create one; with no scheduler assigned it is always created.
            get
            {
                if (this.style == null)
                    if (this.Scheduler == null || !this.Scheduler.DuringSerialization)
                        this.style = new RegionInfo(true);
                return this.style;
            }
        }
        private RegionInfo style;
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerRegion"/> class.
        /// </summary>
        public SchedulerRegion() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerRegion"/> class.
        /// </summary>
        /// <param name="dateBegin">The date begin.</param>
        /// <param name="dateEnd">The date end.</param>
        public SchedulerRegion(DateTime dateBegin, DateTime dateEnd) {
            this.dateBegin = dateBegin;
            this.dateEnd = dateEnd;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerRegion"/> class.
        /// </summary>
        /// <param name="firstRow">The first row.</param>
        /// <param name="lastRow">The last row.</param>
        public SchedulerRegion(ResourceRow firstRow, ResourceRow lastRow) {
            this.firstRow = firstRow;
            this.lastRow = lastRow;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerRegion"/> class.
        /// </summary>
        /// <param name="dateBegin">The date begin.</param>
        /// <param name="dateEnd">The date end.</param>
        /// <param name="firstRow">The first row.</param>
        /// <param name="lastRow">The last row.</param>
        public SchedulerRegion(DateTime dateBegin, DateTime dateEnd, ResourceRow firstRow, ResourceRow lastRow) {
            this.dateBegin = dateBegin;
            this.dateEnd = dateEnd;
            this.firstRow = firstRow;
            this.lastRow = lastRow;
        }
        /// <summary>
        /// Builds a region fixed to physical column positions rather than dates; FirstColumn and
        /// LastColumn return these values directly without consulting the dates or the scheduler.
        /// Setting BackColor goes through Style, which creates the RegionInfo here because no
        /// scheduler is assigned yet.
        /// </summary>
        internal SchedulerRegion(decimal colBegin, decimal colEnd, Color backColor) {
            this.colBegin = colBegin;
            this.colEnd = colEnd;
            this.Style.BackColor = backColor;
            temporary = true;
        }
        /// <exclude/>
        internal sealed class MySerializableAttribute: JScriptSerializableAttribute {
            protected override void Initialize(JScriptSerializer serializer) {
                // Adds a read-only Temporary entry to the script serializer, read from the private
                // field because no public property exposes it.
                serializer.Add<SchedulerRegion, bool>("Temporary", JScriptSerializableAttribute.Serializable, delegate(SchedulerRegion instance) {
                    return instance.temporary;
                });
            }
        }
        /// <summary>
        /// Written between the two ends of both the date range and the row range in ToString.
        /// </summary>
        const string rangeSeparator = "...";
        /// <summary>
        /// Returns a string representation of the rectangle
        /// </summary>
        /// <returns>The string representation of the rectangle</returns>
        public override string ToString() {
            return this.ToString(null, null);
        }
        /// <summary>
        /// Returns a string representation of the rectangle
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>The string representation of the rectangle</returns>
        public string ToString(string format, IFormatProvider formatProvider) {
            // Each range is written only if at least one of its ends is set, and a missing end is
            // left blank. Example: no dates, FirstRow with ResourceID A and no LastRow gives
            // "A..."; with both dates also set the result is "<begin>...<end> A...", since the
            // space is added only after a date part. A region with nothing set gives an empty
            // string.
            string result = "";
            if (DateBegin != DateTime.MinValue || DateEnd != DateTime.MinValue) {
                if (DateBegin != DateTime.MinValue) {
                    result = DateBegin.ToString(format, formatProvider);
                }
                result += rangeSeparator;
                if (DateEnd != DateTime.MinValue) {
                    result += DateEnd.ToString(format, formatProvider);
                }
            }
            if (FirstRow != null || LastRow != null) {
                if (!string.IsNullOrEmpty(result)) { result += ' '; }
                if (FirstRow != null) {
                    result += FirstRow.ResourceID;
                }
                result += rangeSeparator;
                if (LastRow != null) {
                    result += LastRow.ResourceID;
                }
            }
            return result;
        }
        /// <summary>
        /// Gets the scheduler to which a collection belongs. Read-only.
        /// </summary>
        [JSDoc(CsModifier = "virtual")]
        [Browsable(false)]
        public Scheduler Scheduler {
            get {
                return this.scheduler;
            }
        }
        /// <summary>
        /// Every column getter and setter goes through this, so a region with no scheduler fails
        /// with InvalidOperationException rather than a null reference.
        /// </summary>
        private Scheduler forceScheduler {
            get {
                Scheduler result = this.Scheduler;
                if (result == null) {
                    throw new InvalidOperationException(
                        Resources.ExSchedulerIsNotAssigned
                    );
                }
                return result;
            }
        }
        [Category("Data")]
        [Description("Determines this SchedulerRegion object's start date.")]
        [DefaultValue(typeof(DateTime), "")]
        [JScriptSerializable]
        [JSDoc(
            CsInit = "DateTime.MinValue"
        )]
        public DateTime DateBegin {
            get {
                return this.dateBegin;
            }
            set {
                this.dateBegin = value;
            }
        }
        [Category("Data")]
        [Description("Determines this SchedulerRegion object's end date.")]
        [DefaultValue(typeof(DateTime), "")]
        [JScriptSerializable]
        [JSDoc(
            CsInit = "DateTime.MinValue"
        )]
        public DateTime DateEnd {
            get {
                return this.dateEnd;
            }
            set {
                this.dateEnd = value;
            }
        }
        /// <summary>
        /// First physical column number of the rectangle on the time line
        /// </summary>
        [JScriptSerializable(JScriptSerializeOptions.Value)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal FirstColumn {
            // A fixed column from the internal constructor wins; otherwise an unset DateBegin
            // means the start of the time line, column 0; otherwise the scheduler maps the date to
            // a fractional column, with true passed for the begin side.
            get {
                if (this.colBegin != decimal.MaxValue) {
                    return this.colBegin;
                }
                if (this.dateBegin == DateTime.MinValue) {
                    return 0;
                }
                return this.forceScheduler.CalcColumnExact(this.dateBegin, true);
            }
            set {
                // Converts the column to a date through the scheduler and stores only DateBegin;
                // no column value is kept.
                this.DateBegin = this.forceScheduler.CalcDateTime(value);
            }
        }
        /// <summary>
        /// Last physical column of the rectangle
        /// </summary>
        [JScriptSerializable(JScriptSerializeOptions.Value)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal LastColumn {
            // A fixed column from the internal constructor wins; an unset DateEnd or
            // DateTime.MaxValue runs the region to the end of the time line, so NumberOfCols is
            // returned; otherwise the scheduler maps the date with false for the end side.
            get {
                if (this.colEnd != decimal.MaxValue) {
                    return this.colEnd;
                }
                if (this.dateEnd == DateTime.MinValue || this.dateEnd == DateTime.MaxValue) {
                    return this.forceScheduler.NumberOfCols;
                }
                return this.forceScheduler.CalcColumnExact(this.dateEnd, false);
            }
            set {
                // A value equal to int.MaxValue is rejected before any conversion.
                if (value == int.MaxValue) {
                    throw new ArgumentOutOfRangeException("value");
                }
                this.DateEnd = this.forceScheduler.CalcDateTime(value);
            }
        }
        /// <summary>
        /// Top resource row of the rectangle
        /// </summary>
        [JScriptSerializable(Reference = true)]
        [TypeConverter(typeof(ResourceRowConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        [JSDoc(
            CsInit = "null",
            INotOnly = true
        )]
        [Description("Gets or sets the resource row, which is the top side of the rectangle.")]
        [DefaultValue((string)null)]
        public ResourceRow FirstRow {
            // A held row is returned first; with neither row nor ID the side is open and null is
            // returned; otherwise the ID is looked up in the scheduler's Rows, and on a hit the
            // row is cached and the ID dropped. With no scheduler or no match, reading throws
            // InvalidOperationException, so code that may run before attachment should read
            // FirstRowID instead.
            get {
                if (this.firstRow != null) {
                    return this.firstRow;
                }
                if (this.firstRowID == null) {
                    return null;
                }
                if (this.Scheduler != null) {
                    this.firstRow = this.Scheduler.Rows[this.firstRowID];
                    if (this.firstRow != null) {
                        this.firstRowID = null;
                        return this.firstRow;
                    }
                }
                throw new InvalidOperationException(Resources.ExCouldNotRetrieveValue);
            }
            set {
                // Dropping the pending ID keeps the row and ID fields from disagreeing.
                this.firstRow = value;
                this.firstRowID = null;
            }
        }
        [Browsable(false)]
        [DefaultValue((string)null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string FirstRowID {
            // Returns the pending ID while no row is held, otherwise the held row's ResourceID, so
            // it works before and after resolution without a scheduler.
            get {
                if (this.firstRow == null) {
                    return this.firstRowID;
                }
                return this.firstRow.ResourceID;
            }
            set {
                // Clearing the held row forces a fresh lookup by this ID on the next FirstRow
                // read.
                this.firstRowID = value;
                this.firstRow = null;
            }
        }
        /// <summary>
        /// Bottom resource row of the rectangle
        /// </summary>
        [JScriptSerializable(Reference = true)]
        [TypeConverter(typeof(ResourceRowConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        [Description("Gets or sets the resource row, which is the bottom side of the rectangle.")]
        [JSDoc(
            CsInit = "null",
            INotOnly = true
        )]
        [DefaultValue((string)null)]
        public ResourceRow LastRow {
            // Resolves the same way as FirstRow: held row, then null when no ID, then lookup by
            // lastRowID, throwing when it cannot be resolved.
            get {
                if (this.lastRow != null) {
                    return this.lastRow;
                }
                if (this.lastRowID == null) {
                    return null;
                }
                if (this.Scheduler != null) {
                    this.lastRow = this.Scheduler.Rows[this.lastRowID];
                    if (this.lastRow != null) {
                        this.lastRowID = null;
                        return this.lastRow;
                    }
                }
                throw new InvalidOperationException(Resources.ExCouldNotRetrieveValue);
            }
            set {
                this.lastRow = value;
                this.lastRowID = null;
            }
        }
        [Browsable(false)]
        [DefaultValue((string)null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string LastRowID {
            get {
                // Gives the pending ID before resolution and the row's ResourceID after it.
                if (this.lastRow == null) {
                    return this.lastRowID;
                }
                return this.lastRow.ResourceID;
            }
            set {
                this.lastRowID = value;
                this.lastRow = null;
            }
        }
        /// <summary>
        /// Each side keeps either a row object or a pending ResourceID; every setter clears the
        /// other field of its pair, and a successful lookup clears the ID.
        /// </summary>
        private ResourceRow firstRow;
        private string firstRowID;
        private ResourceRow lastRow;
        private string lastRowID;
        /// <summary>
        /// Only stored and serialized here; nothing else in this class reads it.
        /// </summary>
        [Category("Data")]
        [Description("Indicates the period of time will be collapsed into one thin column or completely removed from the time-line.")]
        [JScriptSerializable]
        [DefaultValue(false)]
        public bool Collapsed {
            get {
                return this.collapsed;
            }
            set {
                this.collapsed = value;
            }
        }
        private bool collapsed = false;
        /// <summary>
        /// DateTime.MinValue marks an unset date, which ToString skips and the column getters treat
        /// as the start or the end of the time line.
        /// </summary>
        private DateTime dateBegin = DateTime.MinValue;
        /// <summary>
        /// decimal.MaxValue marks no fixed column, so the column getters fall back to the dates;
        /// only the internal constructor replaces it.
        /// </summary>
        private decimal colBegin = decimal.MaxValue;
        private DateTime dateEnd = DateTime.MinValue;
        private decimal colEnd = decimal.MaxValue;
    }
}
