/*
 * Carries one ruler cell's time span to an event handler and builds its label from LabelFormat,
 * unless a handler assigns LabelText directly. The format can use five arguments: {0} Start, {1}
 * End, {2} the week of year of End, {3} the quarter number of Start and {4} its quarter name. The
 * last three are small objects whose ToString computes the value only when the format refers to
 * them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using PrivoTra.Core;

namespace PrivoTra.Web.Schedulers {
	public class GetDateTimeLabelEventArgs : EventArgs {
		private readonly Scheduler scheduler;
		/// <summary>
		/// Null until a handler sets LabelText; any non-null value then replaces the formatted
		/// text.
		/// </summary>
		private string		labelText;

		public DateTime Start {
			[DebuggerStepThrough]
			get;
			private set;
		}

		public DateTime End {
			[DebuggerStepThrough]
			get;
			private set;
		}

		public bool BottomRuler {
			[DebuggerStepThrough]
			get;
			private set;
		}

		public string LabelFormat {
			[DebuggerStepThrough]
			get;
			set;
		}

		[DebuggerStepThrough]
		public GetDateTimeLabelEventArgs( Scheduler scheduler, DateTime start, DateTime end, bool bottomRuler, string labelFormat ) {
			this.scheduler = scheduler;
			this.Start = start;
			this.End = end;
			this.BottomRuler = bottomRuler;
			this.LabelFormat = labelFormat;
		}

		class WeekNumber {
			private DateTime dt;
			private Scheduler sch;

			[DebuggerStepThrough]
			public WeekNumber( Scheduler sch, DateTime dt ) {
				this.dt = dt;
				this.sch = sch;
			}

			[DebuggerStepThrough]
			public override string ToString() {
				// Week numbering follows the current culture's calendar and week rule, but takes
				// the first day of the week from the scheduler.
				return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear( this.dt, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, this.sch.FirstDayOfWeek ).ToString( CultureInfo.CurrentCulture );
			}
		}

		static readonly string[] quarterNames = new string[] { "1st", "2nd", "3rd", "4th" };


		class QuarterNumber {
			private DateTime dt;

			[DebuggerStepThrough]
			public QuarterNumber( DateTime dt ) {
				this.dt = dt;
			}

			[DebuggerStepThrough]
			public override string ToString() {
				// Integer division maps months 1-3 to 1, 4-6 to 2, and so on; May gives (5 - 1) /
				// 3 + 1 = 2.
				var n = ( dt.Month - 1 ) / 3 + 1;
				return n.ToString( CultureInfo.CurrentCulture );
			}
		}

		class QuarterName {
			private DateTime dt;

			[DebuggerStepThrough]
			public QuarterName( DateTime dt ) {
				this.dt = dt;
			}

			[DebuggerStepThrough]
			public override string ToString() {
				// Uses the same mapping less one as an index, so May picks quarterNames[1], "2nd".
				return quarterNames[( dt.Month - 1 ) / 3];
			}
		}


		public string LabelText {
			get {
				if( this.labelText != null ) return this.labelText;
				return string.Format( ExtendedFormatter.CurrentCulture, this.LabelFormat, this.Start, this.End,
					new WeekNumber( scheduler, this.End ),
					new QuarterNumber( this.Start ),
					new QuarterName( this.Start )
				);
			}
			[DebuggerStepThrough]
			set { this.labelText = value; }
		}
	}
}
