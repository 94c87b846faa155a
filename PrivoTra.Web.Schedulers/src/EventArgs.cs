/*
 * Holds the scheduler's event-argument classes, its two child collections and the time-resolution
 * strategies that turn column positions into dates and header labels. ResolutionBase.Create maps a
 * TimeResolutions value to a subclass. Each subclass converts between a column number (possibly
 * fractional) and a DateTime, and builds labels for two header levels in two forms: a string for
 * one column on the server, and a JavaScript function body that returns the label for column v in
 * the browser. Both collections use their insert and delete hooks to set and clear
 * back-references. ResourceRowCollection also names unnamed rows and forms a tree through each
 * row's ChildRows. The event-argument classes derive from CancelEventArgs, so handlers can set
 * Cancel.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using PrivoTra.Core;
using System.Collections.Generic;
using PrivoTra.Web;
using System.Web.UI;
using System.Text;

namespace PrivoTra.Web.Schedulers {
	/// <summary>
	/// Описывает аргументы события реакции на редактирование subject'а
	/// </summary>
	[JSDoc]
	public class SchedulerItemTextEditedEventArgs : CancelEventArgs {
		/// <summary>
		/// Required; the constructor rejects null here, while both text values may be null.
		/// </summary>
		private readonly SchedulerItem item;
		private readonly string oldText;
		/// <summary>
		/// The only mutable field; the NewText setter lets a handler replace the text stored in
		/// these arguments.
		/// </summary>
		private string newText;
		/// <summary>
		/// Описывает аргументы события реакции на редактирование subject'а
		/// </summary>
		public SchedulerItemTextEditedEventArgs(SchedulerItem item, string newText, string oldText, bool cancel) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}
			// The caller supplies the starting Cancel state, so an event can be raised already
			// cancelled.
			this.Cancel = cancel;
			this.item = item;
			this.newText = newText;
			this.oldText = oldText;
		}
		/// <summary>
		/// Объект календарного события
		/// </summary>
		[JSDoc]
		public SchedulerItem Item {
			get {
				return this.item;
			}
		}
		/// <summary>
		/// Текущее значение текста объекта календарного события
		/// </summary>
		[JSDoc]
		public string NewText {
			get {
				return newText;
			}
			set {
				this.newText = value;
			}
		}
		/// <summary>
		/// Предыдущее значение текста объекта календарного события
		/// </summary>
		[JSDoc]
		public string OldText {
			get {
				return this.oldText;
			}
		}
	}

	/// <summary>
	/// Resource rows are keyed by ResourceID. A row's ChildRows is another instance that records
	/// that row as parent, which makes the rows a tree.
	/// </summary>
	[ParseChildren(false)]
	public class ResourceRowCollection : KeyedObjectCollection<string, ResourceRow> {

		/// <summary>
		/// May be null; while it is, inserted and deleted rows are neither attached nor detached.
		/// </summary>
		internal Scheduler scheduler;
		internal readonly ResourceRow parent;

		internal ResourceRowCollection(Scheduler scheduler) {
			this.scheduler = scheduler;
		}

		/// <summary>
		/// Takes the scheduler from parent.Scheduler, so parent must not be null.
		/// </summary>
		internal ResourceRowCollection(ResourceRow parent)
			: this(parent.Scheduler) {
			this.parent = parent;
		}

		protected override string GetItemKey(ResourceRow item) {
			return item.ResourceID;
		}

		/// <summary>
		/// Sets the row's back-reference first, then fills an empty ResourceID, then attaches the
		/// row, all before the base insert handling runs.
		/// </summary>
		protected override void OnInserted(int index, ResourceRow item) {
			item.collection = this;
			if (item.ResourceID.Length == 0) {
				// Generated IDs start with "#" at top level, or with the parent's ID and a dash
				// for child rows. Candidates begin at the insert index and count up until one is
				// unused. For example, inserting at index 2 under row "A" tries "A-2", then "A-3"
				// if "A-2" is taken.
				string prefix = parent == null ? "#" : parent.ResourceID + '-';
				for (int i = index; ; i++) {
					string newid = prefix + i;
					if (!Contains(newid)) {
						item.ResourceID = newid;
						break;
					}
				}
			}
			if (scheduler != null) {
				item.attach();
			}
			base.OnInserted(index, item);
		}

		/// <summary>
		/// Undoes OnInserted in reverse order: detach while the row still points at this
		/// collection, then clear the back-reference.
		/// </summary>
		protected override void OnDeleting(int index, ResourceRow item) {
			if (scheduler != null) {
				item.detach();
			}
			item.collection = null;
			base.OnDeleting(index, item);
		}

		/// <summary>
		/// Propagates a key change upward. If this collection belongs to a row that is itself in a
		/// collection, that collection is marked too, so a change deep in the tree reaches its
		/// ancestors.
		/// </summary>
		public override void MarkChangeKey() {
			base.MarkChangeKey();
			if (parent != null && parent.collection != null) {
				parent.collection.MarkChangeKey();
			}
		}

		/// <summary>
		/// Depth-first, parent before children. A hidden row is skipped together with its whole
		/// subtree, because its children are only visited inside the Visible branch.
		/// </summary>
		public IEnumerable<ResourceRow> Visibles {
			get {
				foreach (ResourceRow row in this) {
					if (row.Visible) {
						yield return row;
						if (row.HasChildren()) {
							foreach (ResourceRow r in row.ChildRows.Visibles) {
								yield return r;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pre-order walk as Visibles, but it ignores Visible and yields every row at every
		/// depth.
		/// </summary>
		public IEnumerable<ResourceRow> AllWithChildren {
			get {
				foreach (ResourceRow row in this) {
					yield return row;
					if (row.HasChildren()) {
						foreach (ResourceRow r in row.ChildRows.AllWithChildren) {
							yield return r;
						}
					}
				}
			}
		}

		/// <summary>
		/// Makes AllItems cover nested rows as well as this level.
		/// </summary>
		protected override IEnumerable<ResourceRow> AllItems {
			get { return AllWithChildren; }
		}
	}

	/// <summary>
	/// Base strategy for one time resolution. TimeCell is the length of one column. The default
	/// conversions treat every column as exactly that long. MonthlyBase and Weekly replace them
	/// with calendar-based arithmetic.
	/// </summary>
	abstract class ResolutionBase {

		public readonly TimeResolutions Resolution;
		public readonly TimeSpan TimeCell;
		/// <summary>
		/// TimeCell.Ticks, cached for the conversion arithmetic.
		/// </summary>
		private readonly long TimeTicks;

		protected ResolutionBase(TimeResolutions resolution, TimeSpan timeCell) {
			this.Resolution = resolution;
			this.TimeCell = timeCell;
			this.TimeTicks = timeCell.Ticks;
		}

		public abstract string DefaultDateFormat { get; }
		/// <summary>
		/// Throws unless overridden; Weekly, Monthly, Quarterly and Yearly supply one.
		/// </summary>
		public virtual string DefaultDateLowFormat { get { throw new NotSupportedException(); } }

		public virtual bool UseWorkHours { get { return false; } }
		public virtual bool ColouredDate { get { return true; } }

		/// <summary>
		/// Months per column for calendar-based resolutions; zero for fixed-length cells.
		/// </summary>
		public virtual int TimeMonths { get { return 0; } }

		/// <summary>
		/// Builds a JavaScript switch on v for the lower header level. Columns are walked from last
		/// to first, and each column's label is formatted over its own time range. Columns that
		/// share a label are queued under it, so they share one return. For example, if columns 0
		/// and 7 format to the same text, the output holds "case 7:case 0:return'text';".
		/// </summary>
		public virtual void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
			Dictionary<string, Queue<int>> dict = new Dictionary<string, Queue<int>>();
			int col = sch.NumberOfCols;
			while (--col >= 0) {
				DateTime dtstart = sch.CalcDateTime(col);
				// The column's range ends one tick before the next column starts, so ranges never
				// overlap.
				DateTime dtend = sch.CalcDateTime(col + 1).AddTicks(-1);
				string val = sch.GetFormattedDateLow(dtstart, dtend);
				// When a work-date colour is set, every label is wrapped in a font tag of that
				// colour.
				if (!sch.WorkDateColor.IsEmpty) {
					val = "<font color=" + System.Drawing.ColorTranslator.ToHtml(sch.WorkDateColor) + '>' + val + "</font>";
				}
				Queue<int> cols;
				if (!dict.TryGetValue(val, out cols)) {
					dict[val] = cols = new Queue<int>();
				}
				cols.Enqueue(col);
			}
			writer.Append("switch(v){");
			foreach (KeyValuePair<string, Queue<int>> pair in dict) {
				foreach (int item in pair.Value) {
					writer.Append("case ");
					writer.Append(item);
					writer.Append(':');
				}
				writer.Append("return'");
				writer.Append(pair.Key);
				writer.Append("';");
			}
			// Columns without a case return null.
			writer.Append("};return null;");
		}

		/// <summary>
		/// Server counterpart of GetLevel0ExprJS for a single column; a collapsed column gets an
		/// empty string.
		/// </summary>
		public virtual string GetLevel0Expr(Scheduler sch, int v) {
			if (sch.isCollapsed(v)) return "";
			DateTime dtstart = sch.CalcDateTime(v);
			DateTime dtend = sch.CalcDateTime(v + 1).AddTicks(-1);
			return sch.GetFormattedDateLow(dtstart, dtend);
		}

		public abstract void GetLevel1ExprJS(Scheduler sch, StringBuilder writer);
		public abstract string GetLevel1Expr(Scheduler sch, int v);

		/// <summary>
		/// Rounds start down to a multiple of the cell length, counting ticks from
		/// DateTime.MinValue, then adds column cells. With one-hour cells, a 09:40 start and column
		/// 2.5 give 09:00 + 2.5 h = 11:30. The cast truncates any fraction of a tick.
		/// </summary>
		public virtual DateTime CalcDateTime(Scheduler sch, DateTime start, decimal column) {
			long newtime = start.Ticks / TimeTicks * TimeTicks;
			newtime += (long)(TimeTicks * column);
			return new DateTime(newtime);
		}

		/// <summary>
		/// Inverse of CalcDateTime, measured from start as given. With hour cells, start 09:00 and
		/// value 10:30 give 1.5.
		/// </summary>
		public virtual decimal CalcColumn(Scheduler sch, DateTime start, DateTime value) {
			return (value.Ticks - start.Ticks) / (decimal)TimeTicks;
		}

		/// <summary>
		/// Browser-side version: firstDateTime plus the cell length in milliseconds, times column
		/// c.
		/// </summary>
		public virtual string CalcDateTimeJS(Scheduler sch) {
			return "return new Date(this.firstDateTime+" + TimeCell.TotalMilliseconds + "*c);";
		}

		/// <summary>
		/// A cell counts as wide only when its width is in pixels and at least 20.
		/// </summary>
		protected static bool WiderCell(Scheduler sch) {
			return sch.CellWidth.Type == UnitType.Pixel && sch.CellWidth.Value >= 20;
		}

		/// <summary>
		/// Hourly takes a label step as its third argument, and Daily takes whether labels go on
		/// each day. Any value not listed throws.
		/// </summary>
		public static ResolutionBase Create(TimeResolutions res) {
			switch (res) {
				case TimeResolutions.Year: return new Yearly();
				case TimeResolutions.Quarter: return new Quarterly();
				case TimeResolutions.Month: return new Monthly();
				case TimeResolutions.Week: return new Weekly();
				case TimeResolutions.OneDay: return new Daily(res, TimeSpan.FromDays(1), false);
				case TimeResolutions.HalfDay: return new Daily(res, TimeSpan.FromHours(12), true);
				case TimeResolutions.SixHour: return new Daily(res, TimeSpan.FromHours(6), true);
				case TimeResolutions.OneHour: return new Hourly(res, TimeSpan.FromHours(1), 3);
				case TimeResolutions.HalfHour: return new Hourly(res, TimeSpan.FromMinutes(30), 4);
				case TimeResolutions.QuartHour: return new Hourly(res, TimeSpan.FromMinutes(15), 4);
				case TimeResolutions.TenMinutes: return new Hourly(res, TimeSpan.FromMinutes(10), 6);
				case TimeResolutions.FiveMinutes: return new Hourly(res, TimeSpan.FromMinutes(5), 6);
				case TimeResolutions.OneMinute: return new Hourly(res, TimeSpan.FromMinutes(1), 5);
			}
			throw new ArgumentUnexpectedValueException("res");
		}

		public class Hourly : ResolutionBase {

			/// <summary>
			/// When cells are narrow, every LabelStep-th column gets an hour label.
			/// </summary>
			private readonly int LabelStep;

			public Hourly(TimeResolutions resolution, TimeSpan timeCell, int labelStep)
				: base(resolution, timeCell) {
				this.LabelStep = labelStep;
			}

			public override void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
				// start is the first column's position within its day, in cells; unit is cells per
				// hour. A 09:30 start with half-hour cells gives start = 19 and unit = 2.
				long start = sch.FirstDateTime.TimeOfDay.Ticks / TimeCell.Ticks;
				long unit = TimeSpan.TicksPerHour / TimeCell.Ticks;
				writer.Append("return ");
				// Wide cells have room for a label on every column.
				int step = WiderCell(sch) ? 1 : LabelStep;
				string v;
				if (sch.FreeTimeMode == FreeTimeMode.Visible) {
					// In Visible mode, label v when (v+start) is a multiple of step, and always
					// label column 0. For example, a 09:30 start with half-hour cells gives
					// start=19; with step=4, columns 1, 5 and so on get labels.
					v = start == 0 ? "v" : "(v+" + start + ')';
					// With a step of one or less, every column is labelled.
					if (step <= 1) {
						writer.Append("true");
					} else {
						writer.Append(v);
						writer.Append("%" + step);
						writer.Append("==0||v==0");
					}
				} else {
					// The emitted test passes the server-computed list of labelled columns and v
					// to go.FindArr and compares the result with ''.
					bool first = true;
					writer.Append("go.FindArr([");
					int n = 0, col;
					for (col = 0; col < sch.NumberOfCols; col++) {
						if (sch.isCollapsed(col)) {
							n = 0;
							continue;
						}
						// The count restarts after a collapsed column or after a gap in the mapped
						// columns, so each continuous run starts with a label and then labels
						// every step-th column.
						if (col > 0 && sch.MapCol(col - 1) + 1 != sch.MapCol(col)) {
							n = 0;
						}
						// Within a run, n = 0 gets a label and every step-th column after it does
						// too. With step 4 those are run positions 0, 4, 8 and so on.
						if (n ++ % step != 0) {
							continue;
						}
						if (first) {
							first = false;
						}
						else {
							writer.Append(',');
						}
						writer.Append(col);
					}
					writer.Append("],v)!==''");
					// In this mode the hour position comes from the mapped column plus the first
					// column's offset within the day.
					v = "this.mapCol(v)";
					if (start > 0) {
						v = v + "+" + start;
						if (unit > 1) {
							v = '(' + v + ')';
						}
					}
				}
				writer.Append("?go.GetHourName(");
				writer.Append(v);
				// Dividing by cells per hour turns the cell position into hours before it is
				// passed to go.GetHourName.
				if (unit > 1) {
					writer.Append('/');
					writer.Append(unit);
				}
				writer.Append(',');
				writer.Append(sch.getAmPmMode());
				writer.Append("):null;");
			}

			/// <summary>
			/// Emits a date label at the first uncollapsed column of each new date. Collapsed
			/// columns get no case when the next column has the same date, so they fall through to
			/// null. Collapsed columns at either end, or before a date change, are gathered into
			/// one shared return of ''.
			/// </summary>
			public override void GetLevel1ExprJS(Scheduler sch, StringBuilder writer) {
				writer.Append("switch(v){");
				string cases = "";
				// MinValue never matches a real column date, so the first uncollapsed column is
				// always labelled.
				DateTime prev = DateTime.MinValue;
				for (int v = 0; v < sch.NumberOfCols; v++) {
					DateTime dt = sch.CalcDateTime(v);
					if (sch.isCollapsed(v)) {
						if (v != 0 && v < sch.NumberOfCols - 1) {
							DateTime dn = sch.CalcDateTime(v + 1);
							if (dn.Date == dt.Date) {
								continue;
							}
						}
						cases += "case " + v + ':';
						continue;
					}
					if (prev != dt.Date) {
						prev = dt.Date;
						writer.Append("case ");
						writer.Append(v);
						writer.Append(":return'");
						// The formatted range is the column itself: dt through one tick before dt
						// + TimeCell.
						writer.Append(sch.GetFormattedDate(dt, dt.AddTicks(-1) + TimeCell));
						writer.Append("';");
					}
				}
				if (!string.IsNullOrEmpty(cases)) {
					writer.Append(cases);
					writer.Append("return'';");
				}
				writer.Append("};return null;");
			}

			/// <summary>
			/// Server mirror of GetLevel0ExprJS. In Visible mode it applies the same modulo test;
			/// otherwise it finds where the current run of columns begins.
			/// </summary>
			public override string GetLevel0Expr(Scheduler sch, int v) {
				int step = WiderCell(sch) ? 1 : LabelStep;
				if (sch.FreeTimeMode == FreeTimeMode.Visible) {
					long start = sch.FirstDateTime.TimeOfDay.Ticks / TimeCell.Ticks;
					if ((v + start) % step == 0 || v == 0) {
						return WebTools.GetHourName(TimeSpan.FromTicks(sch.MapCol(v + (int)start) * TimeCell.Ticks), sch.getAmPmModeLocal());
					}
				}
				else {
					if (sch.isCollapsed(v)) {
						return "";
					}
					// Walks back until the previous column is collapsed or its mapped position is
					// not exactly one lower. With step 4, a run starting at column 5 labels
					// columns 5, 9, 13 and so on.
					int runStart = v;
					while (runStart > 0) {
						if (sch.MapCol(runStart - 1) + 1 != sch.MapCol(runStart) || sch.isCollapsed(runStart - 1)) {
							break;
						}
						runStart--;
					}
					if ((v - runStart) % step == 0) {
						return WebTools.GetHourName(sch.CalcDateTime(v).TimeOfDay, sch.getAmPmModeLocal());
					}
				}
				// Null means no label for this column.
				return null;
			}

			/// <summary>
			/// A collapsed column yields ''. Otherwise the method scans backward past collapsed
			/// columns, which sets res to ''. It stops at the first uncollapsed column. If that
			/// column has the same date, nothing new is formatted; if it has another date, or the
			/// scan runs past column 0, the date is formatted. Column 0 therefore always gets the
			/// date.
			/// </summary>
			public override string GetLevel1Expr(Scheduler sch, int v) {
				string res = null;
				if (sch.isCollapsed(v)) {
					res = "";
				}
				else {
					DateTime dt = sch.CalcDateTime(v);
					while (--v >= 0) {
						if (sch.isCollapsed(v)) {
							res = "";
							continue;
						}
						if (sch.CalcDateTime(v).Date == dt.Date) {
							break;
						}
						v = -1; break;
					}
					if (v < 0) {
						res = sch.GetFormattedDate(dt, dt.AddTicks(-1) + TimeCell);
					}
				}
				return res;
			}

			public override string DefaultDateFormat { get { return "{0:D}"; } }

			/// <summary>
			/// Hourly is the one resolution here that returns true.
			/// </summary>
			public override bool UseWorkHours { get { return true; } }

		}

		public class Daily : ResolutionBase {
			/// <summary>
			/// Set for the half-day and six-hour cells in Create and cleared for one-day cells; it
			/// decides which columns get day numbers.
			/// </summary>
			private readonly bool everyDay;

			public Daily(TimeResolutions resolution, TimeSpan timeCell, bool everyDay)
				: base(resolution, timeCell) {
				this.everyDay = everyDay;
			}

			/// <summary>
			/// Emits a JavaScript expression for the column's day of month, wrapped in a font tag
			/// only when the colour is set.
			/// </summary>
			private static void DayWithColor(System.Drawing.Color color, StringBuilder writer) {
				if (!color.IsEmpty) {
					writer.Append("'<font color=");
					writer.Append(System.Drawing.ColorTranslator.ToHtml(color));
					writer.Append(">'+");
				}
				writer.Append("dt.getUTCDate()");
				if (!color.IsEmpty) {
					writer.Append("+'</font>'");
				}
			}

			/// <summary>
			/// A custom low-level format uses the base switch. Otherwise the generated code labels
			/// column 0 and either each column starting at midnight (every-day mode) or each first
			/// of month and first day of week (narrow one-day cells); other columns return null.
			/// Wide one-day cells skip that guard and label every column.
			/// </summary>
			public override void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
				if (!string.IsNullOrEmpty(sch.DateLowLabelFormat)) {
					base.GetLevel0ExprJS(sch, writer);
					return;
				}

				writer.Append("var dt=sch.CalcDateTime(v);");
				bool wider = WiderCell(sch);
				bool draw = everyDay || !wider;
				if (draw) {
					writer.Append("if(v==0||");
					if (everyDay) {
						writer.Append("dt.getUTCHours()==0&&dt.getUTCMinutes()==0");
					}
					else {
						writer.Append("dt.getUTCDate()==1||dt.getUTCDay()==");
						// The value compared with getUTCDay comes from JScriptTools.GetDayOfWeek.
						writer.Append(JScriptTools.GetDayOfWeek(sch.FirstDayOfWeek));
					}
					writer.Append(")");
				}
				writer.Append("return ");
				// One colour suffices for narrow one-day cells or when both colours match.
				// Otherwise holiday columns are listed and the generated code picks between the
				// two colours.
				if (!everyDay && !wider || sch.WorkDateColor == sch.FreeDateColor) {
					DayWithColor(sch.WorkDateColor, writer);
				} else {
					writer.Append("go.FindArr([");
					DateTime currdt = DateTime.MinValue;
					bool first = true;
					// Lists columns the scheduler reports as holidays; a column is checked only
					// when its date differs from the last one checked.
					for (int i = 0; i < sch.NumberOfCols; i++) {
						DateTime dt1 = sch.CalcDateTime(i);
						if (currdt != dt1.Date) {
							currdt = dt1;
							if (sch.IsHoliday(dt1)) {
								if (first) { first = false; }
								else { writer.Append(','); }
								writer.Append(i);
							}
						}
					}
					writer.Append("],v)!==''?");
					DayWithColor(sch.FreeDateColor, writer);
					writer.Append(':');
					DayWithColor(sch.WorkDateColor, writer);
				}
				// Closes the guarded form so unguarded columns return null.
				if (draw) {
					writer.Append(";return null;");
				}
			}

			/// <summary>
			/// Labels column 0 and each column where the month changes; the -1 start guarantees the
			/// first match.
			/// </summary>
			public override void GetLevel1ExprJS(Scheduler sch, StringBuilder writer) {
				writer.Append("switch(v){");
				int currMonth = -1;
				for (int v = 0; v < sch.NumberOfCols; v++) {
					DateTime dt = sch.CalcDateTime(v);
					if (dt.Month != currMonth) {
						currMonth = dt.Month;
						writer.Append("case ");
						writer.Append(v);
						writer.Append(":return'");
						writer.Append(sch.GetFormattedDate(dt, dt.AddTicks(-1) + TimeCell));
						writer.Append("';");
					}
				}
				writer.Append("};return null;");
			}

			/// <summary>
			/// Server mirror of GetLevel0ExprJS. Narrow one-day cells clear wider, so they are
			/// never coloured; every-day mode always keeps colour.
			/// </summary>
			public override string GetLevel0Expr(Scheduler sch, int v) {
				if (!string.IsNullOrEmpty(sch.DateLowLabelFormat)) {
					return base.GetLevel0Expr(sch, v);
				}
				if (sch.isCollapsed(v)) return "";
				DateTime dt = sch.CalcDateTime(v);

				bool draw0 = true;
				bool wider = true;
				if (everyDay) {
					draw0 = dt.TimeOfDay == TimeSpan.Zero;
				}
				else if (!WiderCell(sch)) {
					draw0 = dt.Day == 1 || dt.DayOfWeek == sch.FirstDayOfWeek;
					wider = false;
				}
				if (v == 0 || draw0) {
					string res = "";
					System.Drawing.Color color = System.Drawing.Color.Empty;
					if (wider) {
						color = sch.IsHoliday(dt) ? sch.FreeDateColor : sch.WorkDateColor;
						if (!color.IsEmpty) {
							res = "<font color=" + System.Drawing.ColorTranslator.ToHtml(color) + '>';
						}
					}
					res += dt.Day;
					if (!color.IsEmpty) {
						res += "</font>";
					}
					return res;
				}
				return null;
			}

			/// <summary>
			/// Month label at column 0 and wherever the previous column's month differs.
			/// </summary>
			public override string GetLevel1Expr(Scheduler sch, int v) {
				bool draw1 = v == 0;
				DateTime dt = sch.CalcDateTime(v);
				if (v > 0) {
					if (sch.CalcDateTime(v - 1).Month != dt.Month) {
						draw1 = true;
					}
				}
				if (draw1) {
					return sch.GetFormattedDate(dt, dt.AddTicks(-1) + TimeCell);
				}
				return null;
			}

			public override string DefaultDateFormat { get { return "{0:y}"; } }
			public override bool ColouredDate { get { return false; } }

		}

		/// <summary>
		/// Seven-day columns aligned to the scheduler's first day of week.
		/// </summary>
		public class Weekly : ResolutionBase {

			public Weekly()
				: base(TimeResolutions.Week, TimeSpan.FromDays(7)) {
			}

			/// <summary>
			/// By default the label is the day of month of the week's first day, in the work-date
			/// colour if one is set.
			/// </summary>
			public override void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
				if (string.IsNullOrEmpty(sch.DateLowLabelFormat)) {
					writer.Append("var dt=sch.CalcDateTime(v);");
					writer.Append("return ");
					if (!sch.WorkDateColor.IsEmpty) {
						writer.Append("'<font color=");
						writer.Append(System.Drawing.ColorTranslator.ToHtml(sch.WorkDateColor));
						writer.Append(">'+");
					}
					writer.Append("dt.getUTCDate()");
					if (!sch.WorkDateColor.IsEmpty) {
						writer.Append("+'</font>'");
					}
				} else {
					base.GetLevel0ExprJS(sch, writer);
				}
			}

			/// <summary>
			/// Returns the first day of a month on or after dt. For example, 10 March gives 1
			/// April, and 1 March gives itself.
			/// </summary>
			private static DateTime NextFirst(DateTime dt) {
				dt = dt.AddDays(-1).AddMonths(1);
				return new DateTime(dt.Year, dt.Month, 1);
			}

			/// <summary>
			/// nd is the number of days from the week's start to the next first of a month. A case
			/// is emitted when a month begins inside this week, when the week starts on a first, or
			/// at column 0. The label covers the month holding the week's last day, or from dt if
			/// that is later, through that month's end.
			/// </summary>
			public override void GetLevel1ExprJS(Scheduler sch, StringBuilder writer) {
				writer.Append("switch(v){");
				for (int v = 0; v < sch.NumberOfCols; v++) {
					DateTime dt = sch.CalcDateTime(v);
					DateTime df = NextFirst(dt);
					int nd = (int)(df - dt).TotalDays;
					if (nd < 7 || dt.Day == 1 || v == 0) {
						df = dt.AddDays(6);
						df = new DateTime(df.Year, df.Month, 1);
						if (dt > df) {
							df = dt;
						}
						DateTime dto = new DateTime(df.Year, df.Month, 1).AddMonths(1).AddTicks(-1);
						writer.Append("case ");
						writer.Append(v);
						writer.Append(":return'");
						// Width is the part of the cell before the month starts. For example, a
						// 70px cell with nd = 3 gives 30px, written before a backtick. Column 0
						// and weeks starting on a first get no width.
						double width = sch.CellWidth.Value * nd / 7;
						if (nd > 0 && width > 0 && v > 0) {
							Unit unit = new Unit(width, sch.CellWidth.Type);
							writer.Append(unit);
							writer.Append('`');
						}
						writer.Append(sch.GetFormattedDate(df, dto));
						writer.Append("';");
					}
				}
				writer.Append("};return null;");
			}

			/// <summary>
			/// Server counterpart: same test without the first-of-month case. It formats the
			/// following week, dt + 7 days through one tick before dt + 14 days.
			/// </summary>
			public override string GetLevel1Expr(Scheduler sch, int v) {
				DateTime dt = sch.CalcDateTime(v);
				DateTime df = NextFirst(dt);
				int nd = (int)(df - dt).TotalDays;
				if (nd < 7 || v == 0) {
					string res = "";
					double width = sch.CellWidth.Value * nd / 7;
					if (nd > 0 && width > 0) {
						Unit unit = new Unit(width, sch.CellWidth.Type);
						res = unit + "`";
					}
					return res + sch.GetFormattedDate(dt.AddDays(7), dt.AddDays(14).AddTicks(-1));
				}
				return null;
			}

			public override string DefaultDateFormat { get { return "{0:y}"; } }
			public override string DefaultDateLowFormat { get { return "{0:d''}"; } }

			public override bool ColouredDate { get { return false; } }

			/// <summary>
			/// Milliseconds per day, used by the browser-side week arithmetic.
			/// </summary>
			private const int dayMilliseconds = 86400000;

			/// <summary>
			/// Drops the time, moves back to the most recent first day of week, then adds whole
			/// weeks. With Monday first, a Wednesday moves back 2 days. A Sunday first goes back 7
			/// days and then forward 1, landing on the previous Monday.
			/// </summary>
			public override DateTime CalcDateTime(Scheduler sch, DateTime dt, decimal column) {
				DayOfWeek firstday = sch.FirstDayOfWeek;
				dt = dt.Date;
				if ((int)dt.DayOfWeek < (int)firstday) {
					dt = dt.AddDays(-7);
				}
				return dt.AddDays(((double)column) * 7 - ((int)dt.DayOfWeek - (int)firstday));
			}

			/// <summary>
			/// Browser mirror of CalcDateTime. The shift adds the first day of week and takes off 7
			/// days when the start's weekday comes earlier in the week.
			/// </summary>
			public override string CalcDateTimeJS(Scheduler sch) {
				int firstday = (int)sch.FirstDayOfWeek;
				string shift = "";
				if (firstday > 0) {
					shift = "+" + firstday + "-((dt.getUTCDay()<" + firstday + ")?7:0)";
				}
				return "var dt=new Date(this.firstDateTime);return new Date(this.firstDateTime+" + dayMilliseconds + "*(7*c-dt.getUTCDay()" + shift + "));";
			}

		}

		/// <summary>
		/// Columns of whole calendar months: one, three or twelve. The day count given to the base
		/// is nominal, because the column conversions and CalcDateTimeJS are overridden with month
		/// arithmetic.
		/// </summary>
		public class MonthlyBase : ResolutionBase {

			private readonly int mths;

			public MonthlyBase(TimeResolutions res, int days, int mths)
				: base(res, TimeSpan.FromDays(days)) {
				this.mths = mths;
			}

			public override int TimeMonths { get { return mths; } }

			public override decimal CalcColumn(Scheduler sch, DateTime start, DateTime value) {
				// Period index counted from year zero, so the difference is a column number. For
				// quarters, August 2021 gives 4*2021+2 and February 2021 gives 4*2021+0, so the
				// column is 2. Using 12/mths relies on mths dividing 12.
				int col = 12 / mths * value.Year + (value.Month - 1) / mths;
				col -= 12 / mths * start.Year + (start.Month - 1) / mths;
				// periodStart is the first day of the period that holds value. Only a time inside the
				// period adds a fraction of that period's real length, so months of 28 to 31 days
				// still fill exactly one column each.
				DateTime periodStart = new DateTime(value.Year, (value.Month - 1) / mths * mths + 1, 1);
				if (periodStart == value) {
					return col;
				}
				TimeSpan intoPeriod = value - periodStart;
				// For example, with monthly columns, 15 February 00:00 in a 28-day February adds
				// 14/28 = 0.5.
				TimeSpan periodLength = periodStart.AddMonths(mths) - periodStart;
				return col + (decimal)intoPeriod.Ticks / periodLength.Ticks;
			}

			public override DateTime CalcDateTime(Scheduler sch, DateTime start, decimal column) {
				decimal i = Math.Floor(column);
				// Moves back to the period's first month while keeping start's day and time. A
				// quarterly start on 10 May gives 10 April for column 0.
				DateTime ret = start.AddMonths(mths * (int)i - (start.Month - 1) % mths);
				if (i != column) {
					decimal remain = column - i;
					// The fractional part is scaled by that period's real length in ticks.
					remain *= ret.AddMonths(mths).Ticks - ret.Ticks;
					ret = ret.AddTicks((long)Math.Floor(remain));
				}
				return ret;
			}

			/// <summary>
			/// Month arithmetic is handed to go.AddMonths in the browser.
			/// </summary>
			public override string CalcDateTimeJS(Scheduler sch) {
				return "return go.AddMonths(this.firstDateTime,c," + mths + ")";
			}

			/// <summary>
			/// Year labels at column 0 and at January columns. With no format, the year number is
			/// computed in the browser; otherwise labels are precomputed into a switch.
			/// </summary>
			public override void GetLevel1ExprJS(Scheduler sch, StringBuilder writer) {
				if (string.IsNullOrEmpty(sch.DateLabelFormat)) {
					writer.Append("var dt=sch.CalcDateTime(v);if (v==0||dt.getUTCMonth()==0)return dt.getUTCFullYear().toString();");
				} else {
					writer.Append("switch(v){");
					for (int v = 0; v < sch.NumberOfCols; v++) {
						DateTime dt = sch.CalcDateTime(v);
						if (v == 0 || dt.Month == 1) {
							writer.Append("case ");
							writer.Append(v);
							writer.Append(":return'");
							writer.Append(sch.GetFormattedDate(dt, dt.AddMonths(mths).AddTicks(-1)));
							writer.Append("';");
						}
					}
					writer.Append("};");
				}
				// Closes both branches so every other column returns null.
				writer.Append("return null;");
			}

			public override string GetLevel1Expr(Scheduler sch, int v) {
				DateTime dt = sch.CalcDateTime(v);
				if (v == 0 || dt.Month == 1) {
					DateTime dtend = dt.AddMonths(mths).AddTicks(-1);
					return sch.GetFormattedDate(dt, dtend);
				}
				return null;
			}

			public override string DefaultDateFormat { get { return "{0:yyyy}"; } }
			public override bool ColouredDate { get { return false; } }


		}

		/// <summary>
		/// One month per column; the 30 days is nominal.
		/// </summary>
		public class Monthly : MonthlyBase {

			public Monthly()
				: base(TimeResolutions.Month, 30, 1) {
			}

			public override string DefaultDateLowFormat { get { return "{0:MMM}"; } }
		}

		/// <summary>
		/// Three months per column; the 90 days is nominal.
		/// </summary>
		public class Quarterly : MonthlyBase {
			public Quarterly()
				: base(TimeResolutions.Quarter, 90, 3) {
			}

			public override void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
				// Only the exact format "{3}" makes the browser compute the quarter number from
				// the month. Any other format precomputes a label for every column.
				if (sch.DateLowLabelFormat == "{3}") {
					writer.Append("return Math.floor(sch.CalcDateTime(v).getMonth()/3+1).toString();");
				} else {
					writer.Append("switch(v){");
					for (int v = 0; v < sch.NumberOfCols; v++) {
						DateTime dt = sch.CalcDateTime(v);
						DateTime dtend = dt.AddMonths(3).AddTicks(-1);
						writer.Append("case ");
						writer.Append(v);
						writer.Append(":return'");
						writer.Append(sch.GetFormattedDateLow(dt, dtend));
						writer.Append("';");
					}
					writer.Append("};");
				}
				writer.Append("return null;");
			}

			public override string DefaultDateLowFormat { get { return "{4}"; } }
		}

		/// <summary>
		/// One calendar year per column; the 365 days is nominal.
		/// </summary>
		public class Yearly : MonthlyBase {

			public Yearly()
				: base(TimeResolutions.Year, 365, 12) {
			}

			/// <summary>
			/// Whole years between start and value, plus the fraction of value's own year, measured
			/// with that year's real length. For example, 1 July 2023 with a 2020 start gives 3 +
			/// 181/365.
			/// </summary>
			public override decimal CalcColumn(Scheduler sch, DateTime start, DateTime value) {
				int col = value.Year - start.Year;
				DateTime yearStart = new DateTime(value.Year, 1, 1);
				if (yearStart == value) {
					return col;
				}
				TimeSpan intoYear = value - yearStart;
				TimeSpan yearLength = yearStart.AddYears(1) - yearStart;
				return col + (decimal)intoYear.Ticks / yearLength.Ticks;
			}

			/// <summary>
			/// Always counts from 1 January of start's year, whatever start's month and day.
			/// </summary>
			public override DateTime CalcDateTime(Scheduler sch, DateTime start, decimal column) {
				decimal i = Math.Floor(column);
				DateTime ret = new DateTime(start.Year, 1, 1).AddYears((int)i);
				if (i != column) {
					decimal remain = column - i;
					remain *= ret.AddYears(1).Ticks - ret.Ticks;
					ret = ret.AddTicks((long)Math.Floor(remain));
				}
				return ret;
			}

			/// <summary>
			/// Default label: two-digit year, zero-padded, so 2007 becomes "07".
			/// </summary>
			public override void GetLevel0ExprJS(Scheduler sch, StringBuilder writer) {
				if (string.IsNullOrEmpty(sch.DateLowLabelFormat)) {
					writer.Append("var dt=sch.CalcDateTime(v).getFullYear()%100;return(dt<10?'0':'')+dt;");
				} else {
					base.GetLevel0ExprJS(sch, writer);
				}
			}

			/// <summary>
			/// With no format, column 0 and every year divisible by five return an empty string,
			/// and other columns return null.
			/// </summary>
			public override void GetLevel1ExprJS(Scheduler sch, StringBuilder writer) {
				if (string.IsNullOrEmpty(sch.DateLabelFormat)) {
					writer.Append("var dt=sch.CalcDateTime(v);if (v==0||dt.getFullYear()%5==0)return \"\";");
				} else {
					writer.Append("switch(v){");
					for (int v = 0; v < sch.NumberOfCols; v++) {
						DateTime dt = sch.CalcDateTime(v);
						if (v == 0 || dt.Year % 5 == 0) {
							writer.Append("case ");
							writer.Append(v);
							writer.Append(":return'");
							writer.Append(sch.GetFormattedDate(dt, dt.AddYears(1).AddTicks(-1)));
							writer.Append("';");
						}
					}
					writer.Append("};");
				}
				writer.Append("return null;");
			}

			/// <summary>
			/// Server mirror of GetLevel1ExprJS, including the empty string when no format is set.
			/// </summary>
			public override string GetLevel1Expr(Scheduler sch, int v) {
				DateTime dt = sch.CalcDateTime(v);
				if (v == 0 || dt.Year % 5 == 0) {
					if (string.IsNullOrEmpty(sch.DateLabelFormat)) {
						return "";
					} else {
						DateTime dtend = dt.AddYears(1).AddTicks(-1);
						return sch.GetFormattedDate(dt, dtend);
					}
				}
				return null;
			}

			public override string DefaultDateFormat { get { return ""; } }
			public override string DefaultDateLowFormat { get { return "{0:yy}"; } }
		}

	}

	/// <summary>
	/// Gives each inserted region this collection's scheduler and clears it on removal.
	/// </summary>
	[ParseChildren(false)]
	public class SchedulerRegionCollection : ObjectCollection<SchedulerRegion> {
		internal Scheduler scheduler;
		internal SchedulerRegionCollection(Scheduler scheduler) {
			this.scheduler = scheduler;
		}
		protected override void OnInserted(int index, SchedulerRegion item) {
			item.scheduler = scheduler;
			base.OnInserted(index, item);
		}
		protected override void OnDeleting(int index, SchedulerRegion item) {
			item.scheduler = null;
			base.OnDeleting(index, item);
		}
	}

	/// <summary>
	/// Описывает аргументы события реакции на кнопки
	/// </summary>
	[JSDoc]
	public class ButtonPressedEventArgs : CancelEventArgs {

		/// <summary>
		/// No null check, unlike SchedulerItemTextEditedEventArgs.
		/// </summary>
		private readonly SchedulerButton button;

		/// <summary>
		/// Описывает аргументы события реакции на кнопки
		/// </summary>
		public ButtonPressedEventArgs(SchedulerButton button) {
			this.button = button;
		}

		/// <summary>
		/// Нажатая кнопка
		/// </summary>
		[JSDoc]
		public SchedulerButton Button {
			get {
				return this.button;
			}
		}
	}
}
