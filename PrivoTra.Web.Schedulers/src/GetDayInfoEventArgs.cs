namespace PrivoTra.Web.Schedulers {
    using System;
    using System.Drawing;
    /// <summary>
    /// Provides data for GetDayInfoEventArgs
    /// </summary>
    public class GetDayInfoEventArgs: EventArgs {
        private readonly DateTime date;
        private readonly Scheduler scheduler;
        private bool freeDay;
        private TimeSpan workHourBegin;
        private TimeSpan workHourEnd;
        internal GetDayInfoEventArgs(Scheduler scheduler, DateTime date, bool calcFreeDay) {
            if (scheduler == null) {
                throw new ArgumentNullException("scheduler");
            }
            this.date = date;
            this.scheduler = scheduler;
            // Work hours start from the scheduler-wide defaults, and a handler may override them
            // for this date only.
            this.workHourBegin = scheduler.WorkHourBegin;
            this.workHourEnd = scheduler.WorkHourEnd;
            // When calcFreeDay is false, FreeDay starts as false instead of being derived from
            // Scheduler.FreeDays.
            if (calcFreeDay) {
                this.freeDay = WebTools.IsFreeDay(date, scheduler.FreeDays);
            }
        }
        /// <summary>
        /// Date to get info for
        /// </summary>
        public DateTime Date {
            get {
                return this.date;
            }
        }
        /// <summary>
        /// Indicates whether a particular day is considered a 'free day' which will be painted
        /// using Scheduler.FreeColor
        /// </summary>
        public bool FreeDay {
            get {
                return this.freeDay;
            }
            set {
                this.freeDay = value;
            }
        }
        /// <summary>
        /// Sets the background color for a particular time schedule column. 
        /// Overrides whatever specified by FreeDay.
        /// </summary>
        /// <param name="ts">Indicates time</param>
        /// <param name="color">Color to be set</param>
        public void SetColumnColor(TimeSpan ts, Color color) {
            // The time is taken as an offset from Date, so a ts of 9 hours refers to the column
            // holding Date at 09:00. A negative column means the time is off the visible time
            // line, and the call does nothing.
            int col = this.scheduler.calcCol(Date + ts);
            if (col >= 0) {
                this.scheduler.setColColor(col, color);
            }
        }
        /// <summary>
        /// Determines whether a particular time schedule column is a free, or non-work time
        /// </summary>
        /// <param name="ts">Indicates time</param>
        /// <param name="isFree">Indicates whether to set the column as Free Time</param>
        public void SetColumnFreeTime(TimeSpan ts, bool isFree) {
            int col = this.scheduler.calcCol(Date + ts);
            if (col >= 0) {
                this.scheduler.setColFree(col, isFree);
            }
        }
        /// <summary>
        /// Gets a color for a particular time schedule column
        /// </summary>
        /// <param name="ts">Indicates time</param>
        /// <returns>Color</returns>
        public Color GetColumnColor(TimeSpan ts) {
            // Unlike the setters, the getters pass the column index through without checking for a
            // negative value.
            int col = this.scheduler.calcCol(Date + ts);
            return this.scheduler.getColColor(col);
        }
        /// <summary>
        /// Gets whether a particular scheduler column is a free, or non-work time
        /// </summary>
        /// <param name="ts">Indicates time</param>
        /// <returns>true if is a free time; otherwise false</returns>
        public bool GetColumnFreeTime(TimeSpan ts) {
            int col = this.scheduler.calcCol(Date + ts);
            return this.scheduler.getColFree(col);
        }
        /// <summary>
        /// Hour of the day when working hours start. This will be used to paint columns
        /// before work hours start with Scheduler.NonWorkingTimeHeaderColor.
        /// If you write your own CSS sheet, you have to include a class rs_nworkdur
        /// (non working duration) which reflects Scheduler.NonWorkingTimeHeaderColor, which
        /// will give the columns bounded by WorkDurationBegin and WorkDurationEnd (TimeColor1, TimeColor2).
        /// </summary>
        public TimeSpan WorkHourBegin {
            get {
                return this.workHourBegin;
            }
            set {
                this.workHourBegin = value;
            }
        }
        /// <summary>
        /// Hour of the day when working hours stop. This will be used to paint columns
        /// after work hours stop with Scheduler.NonWorkingTimeHeaderColor.
        /// If you write your own CSS sheet, you have to include a class rs_nworkdur
        /// (non working duration) which reflects Scheduler.NonWorkingTimeHeaderColor, which
        /// will give the columns bounded by WorkDurationBegin and WorkDurationEnd (TimeColor1, TimeColor2).
        /// </summary>
        public TimeSpan WorkHourEnd {
            get {
                return this.workHourEnd;
            }
            set {
                // Any value of one day or more is clamped to exactly 24 hours, so a value of 1 day
                // 3 hours gives an end of 1.00:00:00. Values under a day are stored as given, with
                // no lower bound and no comparison against WorkHourBegin.
                if (value.Days >= 1) {
                    this.workHourEnd = TimeSpan.FromDays(1);
                } else {
                    this.workHourEnd = value;
                }
            }
        }
    }
}
