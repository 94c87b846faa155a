/*
 * Server-side ASP.NET scheduler control that holds resource columns, rows, regions and items plus
 * the time-axis settings, and hands them to a client-side script object through JScriptSerializer
 * attributes; real HTML is rendered here only at design time. The time axis is driven by a
 * ResolutionBase that converts dates to fractional raw column numbers measured from FirstDateTime.
 * CalcMaps lazily builds cached per-column lists (colors, free flags, holidays, the visible-to-raw
 * column map and collapsed flags), and ResetMaps drops them whenever FirstDateTime, LastDateTime
 * or NumberOfCols changes. Exactly one of NumberOfCols and LastDateTime is authoritative, selected
 * by useLastDateTime, and CalcMaps derives the other one. Server-side EventInfo handlers apply
 * client edits to the model, raise RowChanged or ItemChanged and then refresh the client object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.ComponentModel.Design;
using PrivoTra.Core;
using System.Collections;
using System.Collections.Generic;

using System.Web;
using PrivoTra.Web.Schedulers.Properties;
using PrivoTra.Web.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PrivoTra.Web.Schedulers.Design;

namespace PrivoTra.Web.Schedulers
{
	[Designer(typeof(SchedulerDesigner))]
	[ToolboxData(@"<{0}:Scheduler runat=server Width=""500px"" Height=""300px""><Columns><{0}:ResourceColumn Text=""Caption"" /></Columns></{0}:Scheduler>")]
	[ParseChildren(true)]
	[DefaultProperty("Rows")]
	[DefaultEvent("ItemChanged")]
	[JSDoc]
	[Scheduler.MySerializable]
	public class Scheduler : GoControl
	{
		/// <summary>
		/// Adds computed members to the serialized client object on top of the properties marked
		/// JScriptSerializable: a drag sub-cell count, the end-date mode flag, and two members
		/// emitted as JavaScript function bodies.
		/// </summary>
		internal sealed class MySerializableAttribute : JScriptSerializableAttribute
		{
            protected override void Initialize( JScriptSerializer serializer)
            {
				// Number of drag steps inside one cell. It is 1 when there is no separate drag
				// resolution, or when only one of the two resolutions is month-based. Otherwise it
				// is the ratio of month counts (a 3-month cell with 1-month drag gives 3) or of
				// cell tick lengths (a one-hour TimeCell with a 15-minute drag TimeCell gives 4).
				serializer.Add( "NSubCells", Serializable, delegate(Scheduler instance){
					if( instance.dragResolution == null)
						return 1;
					int ratio0 = instance.resolution.TimeMonths;
					int ratio1 = instance.dragResolution.TimeMonths;
					if( (ratio0 == 0) != (ratio1 == 0) )
						return 1;
					if( ratio0 != 0)
						return ratio0 / ratio1;
					return (int)(instance.resolution.TimeCell.Ticks / instance.dragResolution.TimeCell.Ticks);
				});
				// Both read and written, so the client can switch the control between end-date
				// mode and column-count mode and the choice comes back on the next request.
				serializer.Add( "UseLastDateTime",
					SerializableDeserializable,
					delegate(Scheduler instance)
					{
						return instance.useLastDateTime;
					},
					delegate(Scheduler instance, bool value)
					{
						instance.useLastDateTime = value;
					}
				);

				// Members added with this attribute are emitted as JavaScript code taking one
				// argument named c rather than as plain values.
				JScriptCodeSerializableAttribute codeAttribute = new JScriptCodeSerializableAttribute(JScriptSerializeOptions.Serializable);
				codeAttribute.Arguments = "c";

				// Client copy of MapCol: a function body that turns a visible column index c into
				// a raw column index (see CalcMapJS).
				serializer.Add( "MapCol",
					codeAttribute,
					delegate(Scheduler instance)
					{
						return instance.CalcMapJS();
					}
				);
				// Client copy of the column-to-date conversion, with its script produced by the
				// current resolution.
				serializer.Add( "CalcDT",
					codeAttribute,
					delegate(Scheduler instance)
					{
						return instance.resolution.CalcDateTimeJS(instance);
					}
				);
            }
		}
		/// <summary>
		/// Legacy flags kept for SaveStateData; only the Tracing bit has any effect, and it maps
		/// onto TraceData.
		/// </summary>
		[Flags]
		public enum ViewDataFlags
		{
			[Obsolete("You should use the TraceData property.")]
			Items = 0x01,
			[Obsolete("You should use the TraceData property.")]
			Rows = 0x02,
			[Obsolete("You should use the TraceData property.")]
			Columns = 0x04,
			Tracing = 0x4000,
			[Obsolete("You should use the TraceData property.")]
			DontUseScriptSerializing = 0x8000,
			[Obsolete("You should use the TraceData property.")]
			All = Items | Rows | Columns,
			None = 0
		}


		

		/// <summary>
		/// Owned collections, created once in the constructor with this control as owner; the
		/// properties only expose them and never replace them.
		/// </summary>
		readonly ResourceColumnCollection columns;
		readonly ResourceRowCollection rows;
		readonly SchedulerRegionCollection regions;
		readonly SchedulerItemMainCollection items;


		/// <summary>
		/// Start of the visible range; every column number used by the map methods is measured from
		/// this value.
		/// </summary>
		DateTime firstDateTime = DateTime.Today;
		/// <summary>
		/// True when LastDateTime fixes the end of the range and nCols is derived; false when nCols
		/// fixes the width and lastDateTime is derived. CalcMaps reads it to choose its stop
		/// condition.
		/// </summary>
		bool useLastDateTime;
		DateTime lastDateTime = DateTime.Today;
		AmPmMode amPmMode;
		LinkLineMode linkLineMode;
		Unit resourcesWidth = Unit.Pixel(200);
		Unit cellWidth = Unit.Pixel(10);
		Unit collapsedCellWidth = Unit.Pixel(2);
		Unit rowHeight = Unit.Pixel(20);
		SchedulerItemStyle itemStyle;
		DayOfWeek firstDayOfWeek = DayOfWeek.Monday;
		string dateLabelFormat;
		string dateLowLabelFormat;
		FreeDays freeDays = FreeDays.Weekend;
		Color workDateColor = Color.Empty;
		Color freeDateColor = Color.Red;
		Color freeTimeColor = Color.LemonChiffon;
		Color splitterColor = Color.Silver;
		TimeSpan workHourBegin = new TimeSpan( 8, 0, 0);
		TimeSpan workHourEnd = new TimeSpan( 16, 0, 0);
		FreeTimeMode freeTimeMode;
		SchedulerViewOptions viewOptions = SchedulerViewOptions.Default;
		int firstVisibleRow = 0;
		int firstVisibleCell = 0;
		string caption = "";
		SchedulerBehaviorOptions behaviorOptions = SchedulerBehaviorOptions.Default;
		/// <summary>
		/// Column count used while useLastDateTime is false; in end-date mode CalcMaps overwrites
		/// it with the counted number of shown columns.
		/// </summary>
		int nCols = 48;
		SchedulerItemDragMode dragItemMode = SchedulerItemDragMode.OnlyMe;
		SchedulerItemResizeMode resizeBeginItemMode = SchedulerItemResizeMode.OnlyMe;
		SchedulerItemResizeMode resizeEndItemMode = SchedulerItemResizeMode.OnlyMe;
		/// <summary>
		/// Converts between dates and raw columns for the selected TimeResolution; replaced as a
		/// whole when TimeResolution changes.
		/// </summary>
		ResolutionBase resolution = ResolutionBase.Create( TimeResolutions.OneHour);
		/// <summary>
		/// Null whenever dragging uses the main resolution; TimeResolution and DragResolution keep
		/// it null in that case, so NSubCells returns 1 and ShouldSerializeDragResolution returns
		/// false.
		/// </summary>
		ResolutionBase dragResolution;
		bool traceData;
		/// <summary>
		/// Last clicked position and objects, filled in from the client and read back through the
		/// Clicked* properties.
		/// </summary>
		DateTime clickedDateTime = DateTime.MinValue;
		ResourceColumn clickedColumn;
		ResourceRow clickedRow;
		SchedulerItem clickedItem;
		/// <summary>
		/// Default grid line styles; LoadColorsSchema restores the same values before it applies a
		/// schema.
		/// </summary>
		LineInfo verticalLine0 = new LineInfo( BorderStyle.Solid, Unit.Pixel(2), Color.Gainsboro);
		LineInfo verticalLine1 = new LineInfo( BorderStyle.Solid, Unit.Pixel(1), Color.Gainsboro);
		LineInfo verticalLine2 = new LineInfo( BorderStyle.Dotted, Unit.Pixel(1), Color.Gainsboro);
		LineInfo verticalResourceLine = new LineInfo( BorderStyle.Solid, Unit.Pixel(1), Color.Gainsboro);
		LineInfo horizontalLine = new LineInfo( BorderStyle.Solid, Unit.Pixel(1), Color.Gainsboro);
		LineInfo horizontalHeaderLine = new LineInfo( BorderStyle.Solid, Unit.Pixel(1), Color.Gray);
		LineInfo linkLine = new LineInfo( BorderStyle.Solid, Unit.Pixel(1), Color.Gainsboro);
		/// <summary>
		/// Created lazily by their property getters. A null field means the style was never
		/// touched, so rendering and serialization test the fields directly to avoid creating empty
		/// styles.
		/// </summary>
		MouseRegionInfo timeLineStyle;
		MouseRegionInfo captionStyle;
		MouseRegionInfo resourceHeaderStyle;
		MouseRegionInfo resourceListStyle;
		MouseRegionInfo bodyStyle;
		MouseRegionInfo defaultItemStyle;
		MouseRegionInfo defaultRegionStyle;
		MouseRegionInfo nowIndicatorStyle;
		/// <summary>
		/// The last argument is a client-side call template whose {0} placeholder is filled in when
		/// the button is rendered.
		/// </summary>
		ButtonInfo previousButton = new ButtonInfo( ButtonType.Image, ButtonInfoImage.Previous, Resources.TitlePreviousButton, "{0}.PressPreviousPage();");
		ButtonInfo nextButton = new ButtonInfo( ButtonType.Image, ButtonInfoImage.Next, Resources.TitleNextButton, "{0}.PressNextPage();");
		/// <summary>
		/// Created on first access through GetEvent; the matching properties pass the default
		/// server handler that applies the client change.
		/// </summary>
		EventInfo resourcesWidthChanged;
		EventInfo<ResourceColumnWidthChangedEventArgs> columnWidthChanged;
		ClientEventInfo rowExpandedChanging;
		EventInfo<ResourceRowExpandedChangedEventArgs> rowExpandedChanged;
		ClientEventInfo rowTextEditing;
		EventInfo<ResourceRowTextEditedEventArgs> rowTextEdited;
		ClientEventInfo itemTextEditing;
		EventInfo<SchedulerItemTextEditedEventArgs> itemTextEdited;
		ClientEventInfo itemDragging;
		EventInfo<SchedulerItemDraggedEventArgs> itemDragged;
		EventInfo firstDateTimeChanged;
		EventInfo numberOfColsChanged;
		EventInfo<ButtonPressedEventArgs> buttonPressed;
		/// <summary>
		/// Creates the four owned collections with this control as their owner. View state is
		/// turned off for the control.
		/// </summary>
		public Scheduler() : base( HtmlTextWriterTag.Div, "Scheduler")
		{
			rows = new ResourceRowCollection( this);
			items = new SchedulerItemMainCollection( this);
			columns = new ResourceColumnCollection( this);
			regions = new SchedulerRegionCollection( this);
			EnableViewState = false;
		}

		#region Design time
		[Category( "Data")]
		[Description( "A collection containing ResourceColumn objects representing columns of a list placed on a left side of a control.")]
		[PersistenceMode( PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JSDoc]
		[JScriptSerializable(Reference=true, InnerValues=true)]
		public ResourceColumnCollection Columns
		{
			get { return columns; }
		}
		[Description("A collection containing ResourceRow objects representing rows displayed in a list on the left side of a control and in its central part.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JSDoc]
		[JScriptSerializable(Reference=true, InnerValues=true)]
		[Category("Data")]
		public ResourceRowCollection Rows
		{
			get { return rows; }
		}
		[Category("Data")]
		[Description("A collection of the SchedulerRegion objects, which define the regions of the scheduler with the specified styles, like background color.")]
		[JSDoc]
		[JScriptSerializable(Reference=true, InnerValues=true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public SchedulerRegionCollection Regions
		{
			get { return regions; }
		}
		[Description("A collection of all SchedulerItem objects in all columns.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public SchedulerItemMainCollection Items
		{
			get { return items; }
		}

		[Category("Data")]
		[Description("An hour displayed as the first (first from the left).")]
		[JSDoc]
		[JScriptSerializable]
		public DateTime FirstDateTime
		{
			// While deserializing, the raw value is stored as it is, without snapping or map
			// resets. Otherwise the value is snapped to a cell boundary through CalcDateTime with
			// offset 0, an unchanged result is ignored, and the cached maps and the client object
			// are refreshed.
			get { return firstDateTime; }
			set
			{
				if( DuringSerialization)
				{
					firstDateTime = value;
					return;
				}
				value = resolution.CalcDateTime( this, value, 0);
				if( firstDateTime == value)
					return;
				firstDateTime = value;
				ResetMaps();
				RefreshClientControl();
			}
		}
		/// <summary>
		/// Compared with today's date when the page is saved, so a range starting today is not
		/// persisted and then defaults to the current day on the next load.
		/// </summary>
		public bool ShouldSerializeFirstDateTime()
		{
			return FirstDateTime != DateTime.Today;
		}
		public void ResetFirstDateTime()
		{
			FirstDateTime = DateTime.Today;
		}
		[Category("Data")]
		[Description("Determines date and time of end of the last column on a list.")]
		[JScriptSerializable]
		public DateTime LastDateTime
		{
			// In column-count mode the end is derived, so CalcMaps runs first to fill
			// lastDateTime. It returns at once if the maps are already cached.
			get
			{
				if( !useLastDateTime)
					CalcMaps();
				return lastDateTime;
			}
			set
			{
				// Same raw-store path during deserialization as FirstDateTime.
				if( DuringSerialization)
				{
					lastDateTime = value;
					return;
				}
				// Snapped to a cell boundary, then the control switches to end-date mode. Unlike
				// FirstDateTime it does not refresh the client object itself.
				value = resolution.CalcDateTime( this, value, 0);
				useLastDateTime = true;
				lastDateTime = value;
				ResetMaps();
			}
		}
		public bool ShouldSerializeLastDateTime()
		{
			return useLastDateTime;
		}
		[Category("Appearance")]
		[DefaultValue(AmPmMode.System)]
		[Description("Determines a format system uses to display time.")]
		[Localizable(true)]
		public AmPmMode AmPmMode
		{
			get { return amPmMode; }
			set { amPmMode = value; }
		}
		/// <summary>
		/// Returns JavaScript source text rather than a value. AmPm and Hours24 become literals,
		/// ServerSystem is resolved from the server's setting now, and any other mode defers to the
		/// client's own go.SystemAMPM() call.
		/// </summary>
		internal string getAmPmMode()
		{
			switch( AmPmMode)
			{
			case AmPmMode.AmPm:
				return "true";
			case AmPmMode.Hours24:
				return "false";
			case AmPmMode.ServerSystem:
				return WebTools.SystemAmPm ? "true" : "false";
			default:
				return "go.SystemAMPM()";
			}
		}
		/// <summary>
		/// Server-side counterpart for rendering here: every mode other than the two explicit ones
		/// uses the server's system setting.
		/// </summary>
		internal bool getAmPmModeLocal()
		{
			switch( AmPmMode)
			{
			case AmPmMode.AmPm:
				return true;
			case AmPmMode.Hours24:
				return false;
			default:
				return WebTools.SystemAmPm;
			}
		}
		[Category("Appearance")]
		[DefaultValue(LinkLineMode.ShowArrow)]
		[JSDoc(GetOnly=true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Description("Gets and sets value controlling appearance of the lines make connections between scheduler item objects.")]
		public LinkLineMode LinkLineMode
		{
			get { return linkLineMode; }
			set { linkLineMode = value; }
		}
		[Category("Appearance")]
		[Description("Determines width of a panel containing a list (tree) of resources.")]
		[DefaultValue(typeof(Unit), "200px")]
		[JSDoc]
		[JScriptSerializable(IsDefault = true)]
		public Unit ResourcesWidth
		{
			get { return resourcesWidth; }
			set { resourcesWidth = value; }
		}
		[Category("Appearance")]
		[Description("Determines a width of a single cell located in an upper part of a control and representing one time unit displayed in a scheduler.")]
		[DefaultValue(typeof(Unit), "10px")]
		[JSDoc(GetOnly=true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public Unit CellWidth
		{
			get { return cellWidth; }
			set { cellWidth = value; }
		}
		[Category("Appearance")]
		[Description("Gets or sets the width of the column for the collapsed free-time.")]
		[DefaultValue(typeof(Unit), "2px")]
		[JSDoc(GetOnly = true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public Unit CollapsedCellWidth
		{
			get { return collapsedCellWidth; }
			set { collapsedCellWidth = value; }
		}
		[Category("Appearance")]
		[Description("Determines height of a single row corresponding to a single ResourceRow object.")]
		[DefaultValue(typeof(Unit), "20px")]
		[JSDoc(GetOnly=true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public Unit RowHeight
		{
			get { return rowHeight; }
			set { rowHeight = value; }
		}

		[Category("Appearance")]
		[DefaultValue(SchedulerItemStyle.WithText)]
		[Description("Determins a way to display SchedulerItem objects.")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public SchedulerItemStyle ItemStyle
		{
			get { return itemStyle; }
			set { itemStyle = value; }
		}
		[Category("Appearance")]
		[Localizable(true)]
		[Description("Determines a day of a week to be treated as the first one.")]
		public DayOfWeek FirstDayOfWeek
		{
			get
			{
				// The CustomFirstDayOfWeek flag in behaviorOptions decides whether the stored day
				// or the current culture's first day is used. Assigning any value, Monday
				// included, sets the flag.
				return (behaviorOptions & SchedulerBehaviorOptions.CustomFirstDayOfWeek) != 0 ? firstDayOfWeek : CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			}
			set
			{
				firstDayOfWeek = value;
				behaviorOptions |= SchedulerBehaviorOptions.CustomFirstDayOfWeek;
			}
		}
		/// <summary>
		/// Clears the flag so the culture decides again; the stored day goes back to Monday.
		/// </summary>
		public void ResetFirstDayOfWeek()
		{
			firstDayOfWeek = DayOfWeek.Monday;
			behaviorOptions &= ~SchedulerBehaviorOptions.CustomFirstDayOfWeek;
		}
		public bool ShouldSerializeFirstDayOfWeek()
		{
			return (behaviorOptions & SchedulerBehaviorOptions.CustomFirstDayOfWeek) != 0;
		}
		[Category("Appearance")]
		[DefaultValue(null)]
		[Localizable(true)]
		[Description("Format a date displayed in a control's timeline. {0}: start date, {1}: end date: {2}: week number, {3}: quarter of year, {4}: year's quarter name")]
		public string DateLabelFormat
		{
			get { return dateLabelFormat; }
			set { dateLabelFormat = value; }
		}
		/// <summary>
		/// Chooses the explicit format or the resolution's default. For resolutions with coloured
		/// dates it wraps the format in a font tag, using FreeDateColor on holidays and
		/// WorkDateColor otherwise, and leaves it unwrapped when that color is empty (for example,
		/// a holiday with the default Red becomes &lt;font color=Red&gt;…&lt;/font&gt;).
		/// GetDateTimeLabel handlers may replace the text. A fixed anchor element is then appended
		/// to every label after the handlers have run.
		/// </summary>
		internal string GetFormattedDate( DateTime date, DateTime date2)
		{
			string fmt = DateLabelFormat == null ? resolution.DefaultDateFormat : DateLabelFormat;
			if( resolution.ColouredDate)
			{
				// IsHoliday runs CalcMaps, so calling this can build the cached maps.
				Color c = IsHoliday(date) ? FreeDateColor : WorkDateColor;
				if( !c.IsEmpty)
					fmt = "<font color=" + System.Drawing.ColorTranslator.ToHtml(c) + ">" + fmt + "</font>";
			}
			GetDateTimeLabelEventArgs ea = new GetDateTimeLabelEventArgs( this, date, date2, false, fmt);
			OnGetDateTimeLabel( ea);
			string s = ea.LabelText;
			s +=  " <a href=\"http://www.componentsource.com/features/ycompo8\" target=_blank " +
				"title=\"The string displayed only in a demo version. This is a demo version of a calendar control. You can use a demo version only to verify scheduler’s operation.\"" +
				">&gt;DEMO&lt;</a>";
			return s;
		}
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(null)]
		[Description("Format a date displayed in a control's bottom timeline. {0}: start date, {1}: end date: {2}: week number, {3}: quarter of year, {4}: year's quarter name")]
		public string DateLowLabelFormat
		{
			get { return dateLowLabelFormat; }
			set { dateLowLabelFormat = value; }
		}
		/// <summary>
		/// Same flow as GetFormattedDate, with the low-line format and without color wrapping or
		/// the appended suffix.
		/// </summary>
		internal string GetFormattedDateLow( DateTime date, DateTime date2)
		{
			GetDateTimeLabelEventArgs ea = new GetDateTimeLabelEventArgs( this, date, date2, false, DateLowLabelFormat == null ? resolution.DefaultDateLowFormat : DateLowLabelFormat);
			OnGetDateTimeLabel( ea);
			return ea.LabelText;
		}
		[Category("Appearance")]
		[DefaultValue(FreeDays.Weekend)]
		[Description("Determines which days are holidays (do not contain working hours).")]
		public FreeDays FreeDays
		{
			get { return freeDays; }
			set { freeDays = value; }
		}
		[DefaultValue(FreeTimeMode.Visible)]
		[Category("Appearance")]
		[JSDoc(GetOnly = true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Description("Gets or sets the way of the free-time presentation.")]
		public FreeTimeMode FreeTimeMode
		{
			get { return freeTimeMode; }
			set { freeTimeMode = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "")]
		[Description("Changes a color to display dates (texts) on working days.")]
		public Color WorkDateColor
		{
			get { return workDateColor; }
			set { workDateColor = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Red")]
		[Description("Changes a color to display dates (texts) on holidays.")]
		public Color FreeDateColor
		{
			get { return freeDateColor; }
			set { freeDateColor = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "LemonChiffon")]
		[Description("Background color for free hours, outside workdays.")]
		public Color FreeTimeColor
		{
			get { return freeTimeColor; }
			set { freeTimeColor = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Silver")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		[Description("Determines a color of a vertical bar (splitter) dividing a list of resources and a main part of a scheduler.")]
		public Color SplitterColor
		{
			get { return splitterColor; }
			set { splitterColor = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(TimeSpan), "8:00")]
		[Description("The first working hour within a day")]
		[JScriptSerializable]
		[JSDoc]
		public TimeSpan WorkHourBegin
		{
			get { return workHourBegin; }
			set { workHourBegin = value; }
		}
		[Category("Appearance")]
		[DefaultValue(typeof(TimeSpan), "16:00")]
		[Description("The last working hour within a day")]
		[JScriptSerializable]
		[JSDoc]
		public TimeSpan WorkHourEnd
		{
			get { return workHourEnd; }
			// Any value of one day or more is clamped to exactly 24:00, so 1.02:00 becomes
			// 1.00:00; values under a day are kept as given.
			set
			{
				if( value.Days >= 1)
					workHourEnd = TimeSpan.FromDays(1);
				else
					workHourEnd = value;
			}
		}
		[Category("Appearance")]
		[DefaultValue(SchedulerViewOptions.Default)]
		[JSDoc(GetOnly=true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Description("Contains flags controlling how a scheduler is displayed.")]
		[TypeConverter(typeof(FlagsConverter))]
		public SchedulerViewOptions ViewOptions
		{
			get { return viewOptions; }
			set { viewOptions = value; }
		}
		[Category("Appearance")]
		[DefaultValue("")]
		[Description("Contains information displayed in a scheduler header.")]
		[JSDoc]
		[JScriptSerializable(IsDefault=true)]
		public string Caption
		{
			get { return caption; }
			// Null is stored as an empty string, so rendering can write Caption without a null
			// check.
			set { caption = value == null ? "" : value; }
		}
		[Category("Appearance")]
		[DefaultValue(0)]
		[Description("Describes the number of a row which should be displayed on the grid as first from top.")]
		[JSDoc]
		[JScriptSerializable(IsDefault=true)]
		public int FirstVisibleRow
		{
			// Plain stored values with no bounds check; they are serialized for the client to use.
			get { return firstVisibleRow; }
			set { firstVisibleRow = value; }
		}
		[Category("Appearance")]
		[DefaultValue(0)]
		[Description("Describes either index of a column or horizontal offset that should be displayed on the grid as first from left side.")]
		[JSDoc]
		[JScriptSerializable(IsDefault=true)]
		public int FirstVisibleCell
		{
			get { return firstVisibleCell; }
			set { firstVisibleCell = value; }
		}
		#endregion

		#region Behavior

		[Category("Behavior")]
		[DefaultValue(SchedulerBehaviorOptions.Default)]
		[Description("Contains a set of flags controlling operation of the scheduler control.")]
		[TypeConverter(typeof(FlagsConverter))]
		[JSDoc(GetOnly=true)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public SchedulerBehaviorOptions BehaviorOptions
		{
			get { return behaviorOptions; }
			set { behaviorOptions = value; }
		}
		[Category("Behavior")]
		[Description("Determines a number of columns displayed in an upper part of a control.")]
		[JSDoc]
		[JScriptSerializable(IsDefault=true)]
		public int NumberOfCols
		{
			// In end-date mode the count is derived, so CalcMaps runs first to set nCols from the
			// counted columns.
			get
			{
				if( useLastDateTime)
					CalcMaps();
				return nCols;
			}
			// The raw value is stored during deserialization. Otherwise setting a count switches
			// the control back to column-count mode and invalidates the maps and the client
			// object.
			set
			{
				if( DuringSerialization)
				{
					nCols = value;
					return;
				}
				nCols = value;
				useLastDateTime = false;
				ResetMaps();
				RefreshClientControl();
			}
		}
		/// <summary>
		/// Exactly one of NumberOfCols and LastDateTime is persisted, matching the mode in
		/// useLastDateTime.
		/// </summary>
		public bool ShouldSerializeNumberOfCols()
		{
			return !useLastDateTime;
		}
		[Category("Behavior")]
		[Description("Defines how a  drag&drop operation moving SchedulerItem objects on a grid works.")]
		[DefaultValue(SchedulerItemDragMode.OnlyMe)]
		public SchedulerItemDragMode DragItemMode
		{
			get { return dragItemMode; }
			set { dragItemMode = value; }
		}
		[Category("Behavior")]
		[Description("Determines details of a drag&drop operation changing SchedulerItem object's start time.")]
		[DefaultValue(SchedulerItemResizeMode.OnlyMe)]
		public SchedulerItemResizeMode ResizeBeginItemMode
		{
			get { return resizeBeginItemMode; }
			set { resizeBeginItemMode = value; }
		}
		[Category("Behavior")]
		[Description("Determines details of a drag&drop operation changing SchedulerItem object's end time.")]
		[DefaultValue(SchedulerItemResizeMode.OnlyMe)]
		public SchedulerItemResizeMode ResizeEndItemMode
		{
			get { return resizeEndItemMode; }
			set { resizeEndItemMode = value; }
		}
		[Category("Behavior")]
		[DefaultValue(TimeResolutions.OneHour)]
		[Description("Determines time corresponding to a single column in a main part of a scheduler.")]
		public TimeResolutions TimeResolution
		{
			// Replaces the resolution, then reassigns FirstDateTime through its setter so the
			// start is snapped to the new cell grid. A drag resolution that now equals the main
			// one is dropped.
			get { return resolution.Resolution; }
			set
			{
				resolution = ResolutionBase.Create( value);
				FirstDateTime = firstDateTime;
				if( dragResolution != null && DragResolution == value)
					dragResolution = null;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Should be used, because, generally it is not equal for every cell.")]
		public TimeSpan CellTimeSpan
		{
			get { return resolution.TimeCell; }
		}
		[Category("Behavior")]
		[Description("Gets or sets the resolution used for dragging scheduler item rectangle.")]
		public TimeResolutions DragResolution
		{
			// Falls back to the main resolution when no separate drag resolution is stored.
			get { return dragResolution == null ? resolution.Resolution : dragResolution.Resolution; }
			set
			{
				// Storing null for a value equal to the main resolution keeps the rule that
				// dragResolution is non-null only when it differs.
				if( value == TimeResolution)
					dragResolution = null;
				else
					dragResolution = ResolutionBase.Create( value);
			}
		}
		public void ResetDragResolution()
		{
			dragResolution = null;
		}
		public bool ShouldSerializeDragResolution()
		{
			return dragResolution != null;
		}

		[Browsable(false)]
		[Obsolete( "You should use the TraceData property.")]
		[Description("Determines what information in control's properties are to persist to subsequent requests to a Scheduler server object using a ViewState mechanism.")]
		[Category("Behavior")]
		public ViewDataFlags SaveStateData
		{
			// Maps only the Tracing bit to and from TraceData; the other flags are ignored.
			get { return traceData ? ViewDataFlags.Tracing : ViewDataFlags.None; }
			set { TraceData = (value & ViewDataFlags.Tracing) != 0; }
		}
		/// <summary>
		/// Never persisted, since its state is already saved through TraceData.
		/// </summary>
		public bool ShouldSerializeSaveStateData()
		{
			return false;
		}
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Turns on the mechanism of following the sending and receiving objects in a web browser.")]
		public bool TraceData
		{
			get { return traceData; }
			set { traceData = value; }
		}

		#endregion

		#region Execution time

		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		[JSDoc]
		[JScriptSerializable(DefaultValue="")]
		public DateTime ClickedDateTime
		{
			get { return clickedDateTime; }
			set { clickedDateTime = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		[JSDoc]
		[JScriptSerializable(DefaultValue=null, Reference=true)]
		public ResourceColumn ClickedColumn
		{
			// The stored reference is resolved through the collection's CheckByKey, which receives
			// the field by reference.
			get { return Columns.CheckByKey(ref  clickedColumn); }
			set { clickedColumn = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		[JSDoc]
		[JScriptSerializable(DefaultValue=null, Reference=true)]
		public ResourceRow ClickedRow
		{
			get { return Rows.CheckByKey(ref clickedRow); }
			set { clickedRow = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[JSDoc]
		[JScriptSerializable(DefaultValue=null, Reference=true)]
		public SchedulerItem ClickedItem
		{
			get { return Items.CheckByKey(ref clickedItem); }
			set { clickedItem = value; }
		}

		#endregion

		#region Styles

		[Category("Styles")]
		[Description("Determines how a vertical line dividing time columns located in a main part of a scheduler looks like.")]
		[DefaultValue(typeof(LineInfo), "2px Gainsboro Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo VerticalLine0
		{
			get { return verticalLine0; }
			set { verticalLine0 = value; }
		}
		[Category("Styles")]
		[Description("Determines how a vertical line dividing time columns located in a main part of a scheduler looks like.")]
		[DefaultValue(typeof(LineInfo), "1px Gainsboro Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo VerticalLine1
		{
			get { return verticalLine1; }
			set { verticalLine1 = value; }
		}
		[Category("Styles")]
		[Description("Determines how a vertical line dividing time columns located in a main part of a scheduler looks like.")]
		[DefaultValue(typeof(LineInfo), "1px Gainsboro Dotted")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo VerticalLine2
		{
			get { return verticalLine2; }
			set { verticalLine2 = value; }
		}
		[Category("Styles")]
		[Description("Determines how a vertical line separating particular ResourceColumn columns in the left part of a control looks like.")]
		[DefaultValue(typeof(LineInfo), "1px Gainsboro Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo VerticalResourceLine
		{
			get { return verticalResourceLine; }
			set { verticalResourceLine = value; }
		}
		[Category("Styles")]
		[Description("Determins how a horizontal line separating ResourceRows looks like.")]
		[DefaultValue(typeof(LineInfo), "1px Gainsboro Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo HorizontalLine
		{
			get { return horizontalLine; }
			set { horizontalLine = value; }
		}
		[Category("Styles")]
		[Description("Determines how a horizontal line separating timeline from a main part of a control containing a grid with SchedulerItem objects looks like.")]
		[DefaultValue(typeof(LineInfo), "1px Gray Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo HorizontalHeaderLine
		{
			get { return horizontalHeaderLine; }
			set { horizontalHeaderLine = value; }
		}
		[Category("Styles")]
		[Description("Determines layout of a horizontal arrow between connected objects SchedulerItem.")]
		[DefaultValue(typeof(LineInfo), "1px Gainsboro Solid")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, IsDefault=true)]
		public LineInfo LinkLine
		{
			get { return linkLine; }
			set { linkLine = value; }
		}
		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determine layout of an area containing time axis in an upper part of a control. ")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo TimeLineStyle
		{
			// The style is not created during serialization, so an untouched style stays null and
			// is not emitted; at any other time it is created on first access under its event
			// name.
			get
			{
				if( timeLineStyle == null && !DuringSerialization)
					timeLineStyle = new MouseRegionInfo( this, "TimeLineClick");
				return timeLineStyle;
			}
		}
		[JSDoc]
		[Category("Action")]
		[Description("Called when a mouse is used over a time axis area.")]
		public event EventHandler<MouseRegionEventArgs> TimeLineClick
		{
			// Subscribing goes through the getter, so adding a handler always creates the style
			// object.
			add { TimeLineStyle.MouseAction += value; }
			remove { TimeLineStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines layout of an area containing a title and next and previous page buttons in an upper part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo CaptionStyle
		{
			get
			{
				if( captionStyle == null && !DuringSerialization)
					captionStyle = new MouseRegionInfo( this, "CaptionClick");
				return captionStyle;
			}
		}
		[Category("Action")]
		[Description("Called when a mouse is used over a title (caption) area.")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> CaptionClick
		{
			add { CaptionStyle.MouseAction += value; }
			remove { CaptionStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines layout of an area containing headers of a resource list in an upper part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo ResourceHeaderStyle
		{
			get
			{
				if( resourceHeaderStyle == null && !DuringSerialization)
					resourceHeaderStyle = new MouseRegionInfo( this, "ResourceHeaderClick");
				return resourceHeaderStyle;
			}
		}
		[JSDoc]
		[Category("Action")]
		[Description("Called when a mouse is used over headers of a resource list in an upper part of a control.")]
		public event EventHandler<MouseRegionEventArgs> ResourceHeaderClick
		{
			add { ResourceHeaderStyle.MouseAction += value; }
			remove { ResourceHeaderStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determine layout of an area containing a list of resources in a left part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo ResourceListStyle
		{
			get
			{
				if( resourceListStyle == null && !DuringSerialization)
					resourceListStyle = new MouseRegionInfo( this, "ResourceListClick");
				return resourceListStyle;
			}
		}
		[Category("Action")]
		[Description("Called when a mouse is used over a list of resources in a left part of a control.")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> ResourceListClick
		{
			add { ResourceListStyle.MouseAction += value; }
			remove { ResourceListStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines layout of an area containing a grid with SchedulerItem objects in a central part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo BodyStyle
		{
			get
			{
				if( bodyStyle == null && !DuringSerialization)
					bodyStyle = new MouseRegionInfo( this, "BodyClick");
				return bodyStyle;
			}
		}
		[Category("Action")]
		[Description("Called when a mouse is used over a grid with SchedulerItem objects in a central part of a control.")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> BodyClick
		{
			add { BodyStyle.MouseAction += value; }
			remove { BodyStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines default layout of SchedulerItem objects on a grid in a central part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo DefaultItemStyle
		{
			// During serialization this returns defItemStyle, the copy prepared by InitRender with
			// its fallback colors. At other times it returns the user's style, creating it on
			// first access.
			get { return DuringSerialization ? defItemStyle : defaultItemStyle ?? (defaultItemStyle = new MouseRegionInfo( this, "DefaultItemClick", true)); }
		}
		[Category("Action")]
		[Description("Called when a mouse is used over SchedulerItem objects on a grid in a central part of a control.")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> DefaultItemClick
		{
			add { DefaultItemStyle.MouseAction += value; }
			remove { DefaultItemStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines default layout of SchedulerRegion objects on a grid in a central part of a control.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo DefaultRegionStyle
		{
			// Unlike the other style getters it has no serialization check, so it is created even
			// while serializing.
			get { return defaultRegionStyle ?? (defaultRegionStyle = new MouseRegionInfo( this, "DefaultRegionClick", true)); }
		}
		[Category("Action")]
		[Description("Called when a mouse is used over SchedulerRegion objects on a grid in a central part of a control.")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> DefaultRegionClick
		{
			add { DefaultRegionStyle.MouseAction += value; }
			remove { DefaultRegionStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines layout of a vertical line that represents indicator of current time (today).")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public MouseRegionInfo NowIndicatorStyle
		{
			get
			{
				if( nowIndicatorStyle == null && !DuringSerialization)
					nowIndicatorStyle = new MouseRegionInfo( this, "NowIndicatorClick");
				return nowIndicatorStyle;
			}
		}
		[Category("Action")]
		[Description("Called when a mouse is used over a vertical line that represents indicator of current time (today).")]
		[JSDoc]
		public event EventHandler<MouseRegionEventArgs> NowIndicatorClick
		{
			add { NowIndicatorStyle.MouseAction += value; }
			remove { NowIndicatorStyle.MouseAction -= value; }
		}

		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines how a button enabling to switch to previous period in a caption of the scheduler looks like.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public ButtonInfo PreviousButton
		{
			get { return previousButton; }
		}
		[NotifyParentProperty(true)]
		[Category("Styles")]
		[Description("Determines how a button enabling to switch to next period in a caption of the scheduler looks like.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		public ButtonInfo NextButton
		{
			get { return nextButton; }
		}

		#endregion

		#region Events

		[Category("Appearance")]
		[Description("Provides detailed information on a day displayed in a scheduler.")]
		public event EventHandler<GetDayInfoEventArgs> GetDayInfo;
		/// <summary>
		/// Raised once per period (day, week or month step) by CalcMaps and calcBack, which let
		/// handlers mark free days and change working hours.
		/// </summary>
		protected internal virtual void OnGetDayInfo( GetDayInfoEventArgs args)
		{
			if( GetDayInfo != null)
				GetDayInfo( this, args);
		}

		[Category("Appearance")]
		[Description("Allows to specify custom text of labels at the time ruler.")]
		public event EventHandler<GetDateTimeLabelEventArgs> GetDateTimeLabel;
		/// <summary>
		/// Handlers may replace LabelText; GetFormattedDate and GetFormattedDateLow read it back
		/// afterwards.
		/// </summary>
		protected virtual void OnGetDateTimeLabel( GetDateTimeLabelEventArgs args)
		{
			if( GetDateTimeLabel != null)
				GetDateTimeLabel( this, args);
		}


		[Category("Data")]
		[Description("Informs that a value in a ResourceRow object has changed.")]
		public event EventHandler<ResourceRowChangedEventArgs> RowChanged;

		/// <summary>
		/// The client object is refreshed after the handlers run, so changes they make are sent as
		/// well.
		/// </summary>
		protected internal virtual void OnRowChanged( ResourceRowChangedEventArgs args)
		{
			if( RowChanged != null)
				RowChanged( this, args);
			RefreshClientControl();
		}

		[Category("Data")]
		[Description("Informs that a value in a SchedulerItem object has changed.")]
		public event EventHandler<SchedulerItemChangedEventArgs> ItemChanged;

		protected internal virtual void OnItemChanged( SchedulerItemChangedEventArgs args)
		{
			if( ItemChanged != null)
				ItemChanged( this, args);
			RefreshClientControl();
		}

		[Category("Action")]
		[Description("Informs about a change of width of a panel containing a grid of ResourceRow objects on a left side of a control.")]
		[JSDoc]
		public event EventHandler ResourcesWidthChanged
		{
			add { EventResourcesWidthChanged.Action += value; }
			remove { EventResourcesWidthChanged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a ResourcesWidthChanged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo EventResourcesWidthChanged
		{
			// No default server action: the handler argument is null.
			get { return GetEvent( ref resourcesWidthChanged, (EventHandler)null); }
		}
		[Category("Action")]
		[Description("Occurs after width of a ResourceRow column on a resource grid is changed using a mouse.")]
		[JSDoc]
		public event EventHandler<ResourceColumnWidthChangedEventArgs> ColumnWidthChanged
		{
			add { EventColumnWidthChanged.Action += value; }
			remove { EventColumnWidthChanged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a ColumnWidthChanged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<ResourceColumnWidthChangedEventArgs> EventColumnWidthChanged
		{
			get
			{
				// Default server action: applies the new width reported by the client to the
				// column, skipping a null column.
				return GetEvent( ref columnWidthChanged, delegate(object sender, ResourceColumnWidthChangedEventArgs args)
				{
					if( args.Column != null)
						args.Column.Width = args.NewWidth;
				});
			}
		}

		
		[Category("Events")]
		[Description("Settings controlling a RowExpandedChanging event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public ClientEventInfo EventRowExpandedChanging
		{
			// Client-only event settings with no server handler.
			get { return GetEvent(ref rowExpandedChanging); }
		}
		[JSDoc]
		[Category("Action")]
		[Description("Occurs after expanding or contracting child objects of a given ResourceRow.")]
		public event EventHandler<ResourceRowExpandedChangedEventArgs> RowExpandedChanged
		{
			add { EventRowExpandedChanged.Action += value; }
			remove { EventRowExpandedChanged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a RowExpandedChanged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<ResourceRowExpandedChangedEventArgs> EventRowExpandedChanged
		{
			get
			{
				// Unless cancelled, the change arguments are created, the new expanded state is
				// applied to the row, and RowChanged is raised, which also refreshes the client.
				return GetEvent( ref rowExpandedChanged, delegate(object sender, ResourceRowExpandedChangedEventArgs args)
				{
					if( !args.Cancel)
					{
						ResourceRowChangedEventArgs ea = new ResourceRowChangedEventArgs( ResourceRowChangeReason.ExpandedClicked, args.Row, null);
						args.Row.Expanded = args.NewExpanded;
						OnRowChanged( ea);
					}
				});
			}
		}

		[Category("Events")]
		[Description("Settings controlling a RowTextEditing event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public ClientEventInfo EventRowTextEditing
		{
			get { return GetEvent(ref rowTextEditing); }
		}
		[Category("Action")]
		[Description("Occurs after editing a text in a ResourceRow object is completed.")]
		[JSDoc]
		public event EventHandler<ResourceRowTextEditedEventArgs> RowTextEdited
		{
			add { EventRowTextEdited.Action += value; }
			remove { EventRowTextEdited.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a RowTextEdited event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<ResourceRowTextEditedEventArgs> EventRowTextEdited
		{
			get
			{
				// The edited text goes into the row's text slot at the column's DataIndex, not at
				// the column's position in Columns.
				return GetEvent( ref rowTextEdited, delegate(object sender, ResourceRowTextEditedEventArgs args)
				{
					if( !args.Cancel)
					{
						ResourceRowChangedEventArgs ea = new ResourceRowChangedEventArgs( ResourceRowChangeReason.TextEdited, args.Row, args.Column);
						args.Row.SetText( args.Column.DataIndex, args.NewText);
						OnRowChanged( ea);
					}
				});
			}
		}
		[Category("Events")]
		[Description("Settings controlling a ItemTextEditing event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public ClientEventInfo EventItemTextEditing
		{
			get { return GetEvent( ref itemTextEditing); }
		}
		[JSDoc]
		[Category("Action")]
		[Description("Occurs after editing a text in a SchedulerItem object is completed.")]
		public event EventHandler<SchedulerItemTextEditedEventArgs> ItemTextEdited
		{
			add { EventItemTextEdited.Action += value; }
			remove { EventItemTextEdited.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a ItemTextEdited event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<SchedulerItemTextEditedEventArgs> EventItemTextEdited
		{
			get
			{
				// Unless cancelled, the item's text is replaced and ItemChanged is raised.
				return GetEvent( ref itemTextEdited, delegate(object sender, SchedulerItemTextEditedEventArgs args)
				{
					if( !args.Cancel)
					{
						SchedulerItemChangedEventArgs ea = new SchedulerItemChangedEventArgs( SchedulerItemChangeReason.TextEdited, args.Item);
						args.Item.Text = args.NewText;
						OnItemChanged( ea);
					}
				});
			}
		}
		[Category("Events")]
		[Description("Settings controlling a ItemDragging event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public ClientEventInfo EventItemDragging
		{
			get { return GetEvent(ref itemDragging); }
		}
		[Category("Action")]
		[Description("Occurs after a drag&drop operation changing duration, resource, start or end time of a SchedulerItem object is finished.")]
		[JSDoc]
		public event EventHandler<SchedulerItemDraggedEventArgs> ItemDragged
		{
			add { EventItemDragged.Action += value; }
			remove { EventItemDragged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a ItemDragged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<SchedulerItemDraggedEventArgs> EventItemDragged
		{
			get
			{
				// Applies a finished drag. Item differs from DraggingItem when the drag produced a
				// copy, and that selects the Copy* change reasons. Any mode other than
				// ChangeBegin, ChangeEnd or Move throws. The new begin and end dates are written,
				// and an item that already belongs to a row is moved to NewRow's item list when
				// the row changed. ItemChanged is raised last.
				return GetEvent( ref itemDragged, delegate(object sender, SchedulerItemDraggedEventArgs args)
				{
					if( args.Cancel)
						return;
					bool isCopy = args.Item != args.DraggingItem;
					SchedulerItemChangeReason r;
					switch( args.Mode)
					{
					case SchedulerItemChangeMode.ChangeBegin:
						r = isCopy ? SchedulerItemChangeReason.CopyDraggedBegin : SchedulerItemChangeReason.DraggedBegin;
						break;
					case SchedulerItemChangeMode.ChangeEnd:
						r = isCopy ? SchedulerItemChangeReason.CopyDraggedEnd : SchedulerItemChangeReason.DraggedEnd;
						break;
					case SchedulerItemChangeMode.Move:
						r = isCopy ? SchedulerItemChangeReason.CopyDragged : SchedulerItemChangeReason.Dragged;
						break;
					default:
						throw new InvalidOperationException();
					}
					SchedulerItemChangedEventArgs ea = new SchedulerItemChangedEventArgs( r, args.Item);
					args.Item.DateBegin = args.NewBegin;
					args.Item.DateEnd = args.NewEnd;
					if( args.Item.Row != null && args.Item.Row != args.NewRow)
					{
						args.Item.Row.Items.Remove( args.Item);
						args.NewRow.Items.Add( args.Item);
					}
					OnItemChanged( ea);
				});
			}
		}
		[Category("Action")]
		[Description("Called as a result of changing a value of a FirstDateTime property in a client object.")]
		[JSDoc]
		public event EventHandler FirstDateTimeChanged
		{
			add { EventFirstDateTimeChanged.Action += value; }
			remove { EventFirstDateTimeChanged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a FirstDateTimeChanged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo EventFirstDateTimeChanged
		{
			get
			{
				// Default server action: re-sends the client object; PressPreviousPage and
				// PressNextPage invoke this event after they move the range.
				return GetEvent( ref firstDateTimeChanged, delegate( object i, EventArgs v)
				{
					RefreshClientControl();
				});
			}
		}
		[Category("Action")]
		[Description("Called as a result of changing a value of a NumberOfCols property in a client object.")]
		[JSDoc]
		public event EventHandler NumberOfColsChanged
		{
			add { EventNumberOfColsChanged.Action += value; }
			remove { EventNumberOfColsChanged.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a NumberOfColsChanged event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo EventNumberOfColsChanged
		{
			get {
				// Default server action: re-sends the client object.
				return GetEvent( ref numberOfColsChanged, delegate( object i, EventArgs v)
				{
					RefreshClientControl();
				});
			}
		}
		[Category("Action")]
		[Description("Called after next or previous buttons changing a time period are pressed.")]
		[JSDoc]
		public event EventHandler<ButtonPressedEventArgs> ButtonPressed
		{
			add { EventButtonPressed.Action += value; }
			remove { EventButtonPressed.Action -= value; }
		}
		[Category("Events")]
		[Description("Settings controlling a ButtonPressed event.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[JScriptSerializable]
		public EventInfo<ButtonPressedEventArgs> EventButtonPressed
		{
			get
			{
				// Unless cancelled, the two paging buttons call the same paging methods as the
				// server API; other button values do nothing.
				return GetEvent( ref buttonPressed, delegate( object sender, ButtonPressedEventArgs args)
				{
					if( !args.Cancel)
					{
						switch( args.Button)
						{
						case SchedulerButton.NextPage:
							PressNextPage();
							break;
						case SchedulerButton.PreviousPage:
							PressPreviousPage();
							break;
						}
					}
				});
			}
		}
		#endregion

		#region Schema setting
		/// <summary>
		/// First returns every setting touched by the schemas to its default, then applies the
		/// chosen schema on top, so switching schemas leaves nothing from the previous one. Style
		/// fields are set to null and recreated fresh on the next getter call. The region and
		/// now-indicator styles are left as they are. A schema value with no case keeps the
		/// defaults.
		/// </summary>
		public void LoadColorsSchema( SchedulerColorsSchema schema)
		{
			bodyStyle = null;
			timeLineStyle = null;
			captionStyle = null;
			resourceListStyle = null;
			resourceHeaderStyle = null;
			defaultItemStyle = null;
			NextButton.ButtonType = ButtonType.Image;
			NextButton.Style.Font.ClearDefaults();
			NextButton.Style.ForeColor = Color.Empty;
			PreviousButton.ButtonType = ButtonType.Image;
			PreviousButton.Style.Font.ClearDefaults();
			PreviousButton.Style.ForeColor = Color.Empty;
			BackColor = Color.Empty;
			Font.ClearDefaults();
			FreeDateColor = Color.Red;
			FreeTimeColor = Color.LemonChiffon;
			SplitterColor = Color.Silver;
			VerticalResourceLine = VerticalLine1 = HorizontalLine = HorizontalHeaderLine = new LineInfo( Color.Gainsboro);
			VerticalLine0 = new LineInfo( Unit.Pixel(2), Color.Gainsboro);
			VerticalLine2 = new LineInfo( BorderStyle.Dotted, Unit.Pixel(1), Color.Gainsboro);
			LinkLine = new LineInfo( Color.Black);
			switch( schema)
			{
			case SchedulerColorsSchema.Standard:
				BodyStyle.BackColor = Color.LemonChiffon;
				TimeLineStyle.Font.Size = FontUnit.XSmall;
				TimeLineStyle.ResourceImage = "Gray";
				CaptionStyle.HorizontalAlign = HorizontalAlign.Center;
				CaptionStyle.ResourceImage = "Blue";
				ResourceListStyle.BackColor = Color.Snow;
				ResourceHeaderStyle.BackColor = Color.FromArgb( 213, 225, 255);
				BackColor = Color.WhiteSmoke;
				Font.Name = "Verdana";
				Font.Size = FontUnit.Small;
				FreeDateColor = Color.LightCoral;
				FreeTimeColor = Color.Khaki;
				HorizontalHeaderLine = new LineInfo( Color.Black);
				VerticalResourceLine = VerticalLine1 = HorizontalLine = new LineInfo( Color.Silver);
				VerticalLine0 = new LineInfo( Unit.Pixel(2), Color.Silver);
				break;
			case SchedulerColorsSchema.Blue:
				BodyStyle.BackColor = Color.Lavender;
				TimeLineStyle.Font.Size = FontUnit.XSmall;
				TimeLineStyle.ResourceImage = "Blue";
				CaptionStyle.HorizontalAlign = HorizontalAlign.Center;
				CaptionStyle.ResourceImage = "Blue";
				CaptionStyle.BorderColor = Color.Navy;
				CaptionStyle.BorderStyle = BorderStyle.Solid;
				CaptionStyle.BorderWidth = Unit.Pixel(1);
				CaptionStyle.Font.Bold = true;
				CaptionStyle.Font.Size = FontUnit.XSmall;
				ResourceListStyle.BackColor = Color.AliceBlue;
				ResourceHeaderStyle.BackColor = Color.AliceBlue;
				BackColor = Color.Lavender;
				Font.Name = "Verdana";
				Font.Size = FontUnit.Small;
				FreeDateColor = Color.LightCoral;
				FreeTimeColor = Color.LightSteelBlue;
				HorizontalHeaderLine = new LineInfo( Color.Black);
				VerticalResourceLine = VerticalLine1 = HorizontalLine = new LineInfo( Color.SlateBlue);
				VerticalLine0 = new LineInfo( Unit.Pixel(2), Color.SlateBlue);
				VerticalLine2 = new LineInfo( BorderStyle.Dotted, Unit.Pixel(1), Color.LightSteelBlue);
				ForeColor = Color.Navy;
				SplitterColor = Color.FromArgb( 0, 0, 192);
				break;
			case SchedulerColorsSchema.BlackAndWhite:
				BodyStyle.BackColor = Color.LightGray;
				TimeLineStyle.Font.Size = FontUnit.XSmall;
				TimeLineStyle.BackColor = Color.DarkGray;
				TimeLineStyle.Font.Bold = true;
				TimeLineStyle.ForeColor = Color.WhiteSmoke;
				CaptionStyle.HorizontalAlign = HorizontalAlign.Left;
				CaptionStyle.BorderColor = Color.WhiteSmoke;
				CaptionStyle.BorderStyle = BorderStyle.Solid;
				CaptionStyle.BorderWidth = Unit.Pixel(1);
				CaptionStyle.Font.Bold = true;
				CaptionStyle.BackColor = Color.Silver;
				CaptionStyle.ForeColor = Color.WhiteSmoke;
				ResourceListStyle.BackColor = Color.Silver;
				ResourceListStyle.ForeColor = Color.White;
				ResourceHeaderStyle.BackColor = Color.Gray;
				ResourceHeaderStyle.ForeColor = Color.LightGray;
				ResourceHeaderStyle.HorizontalAlign = HorizontalAlign.Center;
				DefaultItemStyle.BackColor = Color.Gray;
				DefaultItemStyle.BorderColor = Color.WhiteSmoke;
				DefaultItemStyle.BorderStyle = BorderStyle.Solid;
				DefaultItemStyle.BorderWidth = Unit.Pixel(1);
				DefaultItemStyle.ForeColor = Color.White;
				NextButton.ButtonType = ButtonType.Link;
				NextButton.Style.Font.Underline = false;
				NextButton.Style.ForeColor = Color.WhiteSmoke;
				PreviousButton.ButtonType = ButtonType.Link;
				PreviousButton.Style.Font.Underline = false;
				PreviousButton.Style.ForeColor = Color.WhiteSmoke;
				BackColor = Color.Lavender;
				Font.Name = "Verdana";
				Font.Size = FontUnit.Small;
				FreeDateColor = Color.Black;
				FreeTimeColor = Color.DarkGray;
				SplitterColor = Color.FromArgb( 64, 64, 64);
				HorizontalHeaderLine = new LineInfo( Color.Black);
				VerticalResourceLine = VerticalLine1 = HorizontalLine = new LineInfo( Color.DimGray);
				VerticalLine0 = new LineInfo( Unit.Pixel(2), Color.DimGray);
				VerticalLine2 = new LineInfo( BorderStyle.Dotted, Unit.Pixel(1), Color.DarkGray);
				break;
			case SchedulerColorsSchema.Chocolate:
				BodyStyle.BackColor = Color.LemonChiffon;
				TimeLineStyle.Font.Size = FontUnit.Small;
				TimeLineStyle.Font.Bold = true;
				TimeLineStyle.Font.Name = "Times New Roman";
				TimeLineStyle.BackColor = Color.SaddleBrown;
				TimeLineStyle.ForeColor = Color.Linen;
				CaptionStyle.HorizontalAlign = HorizontalAlign.Center;
				CaptionStyle.Font.Bold = true;
				CaptionStyle.BackColor = Color.Peru;
				CaptionStyle.ForeColor = Color.SeaShell;
				CaptionStyle.Font.Italic = true;
				CaptionStyle.Font.Name = "Times New Roman";
				CaptionStyle.Font.Size = FontUnit.Medium;
				ResourceListStyle.BackColor = Color.BurlyWood;
				ResourceListStyle.ForeColor = Color.Brown;
				ResourceHeaderStyle.BackColor = Color.Peru;
				ResourceHeaderStyle.ForeColor = Color.Maroon;
				ResourceHeaderStyle.HorizontalAlign = HorizontalAlign.Center;
				ResourceHeaderStyle.Font.Bold = true;
				ResourceHeaderStyle.Font.Italic = true;
				ResourceHeaderStyle.Font.Name = "Times New Roman";
				DefaultItemStyle.BackColor = Color.SandyBrown;
				DefaultItemStyle.BorderColor = Color.SaddleBrown;
				DefaultItemStyle.BorderStyle = BorderStyle.Solid;
				DefaultItemStyle.BorderWidth = Unit.Pixel(1);
				DefaultItemStyle.ForeColor = Color.Maroon;
				NextButton.ButtonType = ButtonType.Link;
				NextButton.Style.Font.Underline = false;
				NextButton.Style.ForeColor = Color.SeaShell;
				PreviousButton.ButtonType = ButtonType.Link;
				PreviousButton.Style.Font.Underline = false;
				PreviousButton.Style.ForeColor = Color.SeaShell;
				BackColor = Color.SaddleBrown;
				Font.Name = "Verdana";
				Font.Size = FontUnit.Small;
				FreeDateColor = Color.IndianRed;
				FreeTimeColor = Color.PaleGoldenrod;
				SplitterColor = Color.Brown;
				VerticalResourceLine = VerticalLine1 = HorizontalLine = HorizontalHeaderLine = new LineInfo( Color.Firebrick);
				VerticalLine0 = new LineInfo( Unit.Pixel(2), Color.Firebrick);
				VerticalLine2 = new LineInfo( BorderStyle.Dotted, Unit.Pixel(1), Color.Firebrick);
				break;
			}
		}
		#endregion

		/// <summary>
		/// State filled by InitDemoRender and read by the design-time render methods.
		/// </summary>
		int demoNcols;
		List<ResourceRow> visibleRows;

		/// <summary>
		/// Prepares design-time rendering. With no rows, eight sample top-level rows go into a
		/// separate collection so Rows stays empty. The column count is capped at 100. The label
		/// arrays have one extra slot for the closing border cell, so 48 columns give arrays of 49.
		/// Any level-1 label containing a backtick turns off bold separator lines. The final slots
		/// are set to an empty string, not null, so the last cell still starts its own span and
		/// line.
		/// </summary>
		void InitDemoRender()
		{
			if( Rows.Count == 0)
			{
				ResourceRowCollection rrc = new ResourceRowCollection( this);
				rrc.AddRange( GetDemoRows());
				visibleRows = new List<ResourceRow>( rrc.Visibles);
			}
			else
				visibleRows = new List<ResourceRow>( Rows.Visibles);
			demoNcols = NumberOfCols;
			if( demoNcols > 100)
				demoNcols = 100;
			level0Arr = new string[demoNcols+1];
			level1Arr = new string[demoNcols+1];
			areBoldLines = true;
			for( int i = 0; i <= demoNcols; i++)
			{
				level0Arr[i] = resolution.GetLevel0Expr( this, i);
				level1Arr[i] = resolution.GetLevel1Expr( this, i);
				if( level1Arr[i] != null && level1Arr[i].IndexOf( '`') >= 0)
					areBoldLines = false;
			}
			level0Arr[demoNcols] = "";
			level1Arr[demoNcols] = "";
		}
		/// <summary>
		/// Span of a label cell: the label's own cell plus every null cell after it up to the next
		/// non-null entry. For ["a", null, null, "b"] at index 0 the result is 3.
		/// </summary>
		static int CalcColSpan( string[] arr, int idx)
		{
			int result = 1;
			while( ++idx < arr.Length)
			{
				if( arr[idx] != null)
					break;
				result++;
			}
			return result;
		}
		/// <summary>
		/// Builds a sample row with a name followed by five column texts tagged with info, and
		/// attaches the given child rows.
		/// </summary>
		static ResourceRow DemoRow( string name, string info, params ResourceRow[] newRows)
		{
			ResourceRow row = new ResourceRow();
			row.Texts = new string[] { name,
				"Column 1-" + info,
				"Column 2-" + info,
				"Column 3-" + info,
				"Column 4-" + info,
				"Column 5-" + info,
			};
			row.ChildRows.AddRange( newRows);
			return row;
		}
		IEnumerable<ResourceRow> GetDemoRows()
		{
			yield return DemoRow( "First demo", "0",
				DemoRow( "First of first", "0.0"),
				DemoRow( "Second of first", "0.1"),
				DemoRow( "Third of first", "0.2"),
				DemoRow( "Fourth of first", "0.3")
			);
			yield return DemoRow( "Second demo", "1");
			yield return DemoRow( "Third demo", "2",
				DemoRow( "First of third", "2.0"),
				DemoRow( "Second of third", "2.1"),
				DemoRow( "Third of third", "2.2"),
				DemoRow( "Fourth of third", "2.3")
			);
			yield return DemoRow( "Fourth demo", "3");
			yield return DemoRow( "Fifth demo", "4");
			yield return DemoRow( "Sixth demo", "5");
			yield return DemoRow( "Seventh demo", "6");
			yield return DemoRow( "Eighth demo", "7");
		}
		/// <summary>
		/// Renders a three-column table: resource panel, a 4px splitter cell colored SplitterColor
		/// that spans every row, and the time area. The caption row is only added with ShowCaption,
		/// which is why the rowspans change between 2 and 3. InitRender and InitDemoRender must run
		/// first, because the render methods read the arrays and styles they prepare.
		/// </summary>
		void renderMain( HtmlTextWriter output)
		{
			bool showCaption = (viewOptions & SchedulerViewOptions.ShowCaption) != 0;
			InitRender();
			InitDemoRender();

			output.Write("<table border=0 cellpadding=0 cellspacing=0 height=100% style='border-collapse: collapse; table-layout: fixed'>");
			output.Write("<col width=" + ResourcesWidth + " /><col width=4px /><col />");
			output.Write("<tr>");
			// The style field, not the property, is tested so rendering never creates an empty
			// style.
			if( resourceHeaderStyle != null)
				ResourceHeaderStyle.AddAttributesToRender( output, this);
			if( showCaption)
				output.AddAttribute( HtmlTextWriterAttribute.Rowspan, "2");
			output.AddAttribute( HtmlTextWriterAttribute.Valign, "bottom");
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			{
				output.Write( "<div style='width:100%; overflow: hidden;'>");
				renderResHeader( output);
				output.Write("</div>");
			}
			output.RenderEndTag();

			output.AddAttribute( HtmlTextWriterAttribute.Rowspan, showCaption ? "3" : "2");
			output.AddAttribute( HtmlTextWriterAttribute.Bgcolor, ColorTranslator.ToHtml( SplitterColor));
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			output.RenderEndTag();

			if( showCaption)
			{
				output.Write( "<td>");
				output.AddAttribute( HtmlTextWriterAttribute.Border, "0");
				output.AddAttribute( HtmlTextWriterAttribute.Cellpadding, "0");
				if( captionStyle != null)
					CaptionStyle.AddAttributesToRender( output, this);
				output.RenderBeginTag( HtmlTextWriterTag.Table);
				output.Write("<tr><td>");
				PreviousButton.Render( this, output);
				output.Write( "</td><td width=100%>");
				output.Write( Caption);
				output.Write( "</td><td>");
				NextButton.Render( this, output);
				output.Write( "</td>");
				output.Write( "</tr>");
				output.RenderEndTag();
				output.Write( "</td></tr>");
				output.Write("<tr>");
			}

			if( timeLineStyle != null)
				TimeLineStyle.AddAttributesToRender( output, this);
			output.AddAttribute( HtmlTextWriterAttribute.Valign, "bottom");
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			{
				output.Write( "<div style='width: 100%; overflow: hidden;'>");
				renderTimeLine( output);
				output.Write("</div>");
			}
			output.RenderEndTag();

			output.Write("</tr><tr height=100%>");
			if( resourceListStyle != null)
				ResourceListStyle.AddAttributesToRender( output, this);
			output.AddAttribute( HtmlTextWriterAttribute.Valign, "top");
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			{
				output.Write( "<div style='width: 100%; overflow: hidden;'>");
				renderResList( output);
				output.Write("</div>");
			}
			output.RenderEndTag();

			if( bodyStyle != null)
				BodyStyle.AddAttributesToRender( output, this);
			output.AddAttribute( HtmlTextWriterAttribute.Valign, "top");
			output.AddStyleAttribute( HtmlTextWriterStyle.Position, "offset");
			output.AddStyleAttribute( HtmlTextWriterStyle.Left, "0px");
			output.AddStyleAttribute( HtmlTextWriterStyle.Top, "0px");
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			{
				output.Write( "<div align=left style='overflow: hidden'>");
				renderBody( output);
				output.Write("</div>");
			}
			output.RenderEndTag();

			output.Write("</tr></table>");
		}

		/// <summary>
		/// Renders the time ruler as a fixed-layout table. A hidden first row sets every cell
		/// width, collapsed cells using CollapsedCellWidth. An optional upper row holds level-1
		/// labels and the lower row holds level-0 labels, each spanning up to the next label. A
		/// short tick row with the header line follows.
		/// </summary>
		void renderTimeLine( HtmlTextWriter output)
		{
			output.Write("<div><table style='border-collapse: collapse; table-layout: fixed' cellpadding=0 cellspacing=0>");
			for( int v = 0; v < demoNcols; v++)
				output.Write( "<col width=" + (isCollapsed(v) ? CollapsedCellWidth : CellWidth) + "/>");
			int col = demoNcols + 1;
			output.Write( "<tr style='display: none'>");
			for( int i = 0; i < col; i++)
			{
				LineInfo vml;
				if( areBoldLines && level1Arr[i] != null)
					vml = VerticalLine0;
				else
				{
					if( level0Arr[i] != null)
						vml = VerticalLine1;
					else
						vml = VerticalLine2;
					// Non-bold separators in the hidden sizing row keep their width but are drawn
					// solid white, so the cell geometry matches the visible rows.
					vml = new LineInfo( BorderStyle.Solid, vml.Width, Color.White);
				}
				output.Write( "<td style='border-left: " + vml +  "'><div style='overflow: hidden; height: 1px; width: " + (isCollapsed(i) ? CollapsedCellWidth : CellWidth) + "'></div></td>");
			}
			output.Write( "</tr>");
			if( (ViewOptions & SchedulerViewOptions.ShowFirstTimeline) != 0)
			{
				output.Write( "<tr height=1px>");
				for( int v = 0; v < col;)
				{
					if( level1Arr[v] != null)
					{
						// A backtick splits a level-1 label: the text before it becomes the CSS
						// width of a spacer span ending in a bold line, and the text after it is
						// shown. For "30px`Mon" the spacer is 30px wide and "Mon" is shown;
						// without a backtick, idx is -1 and the whole label is shown after a
						// normal left border.
						int idx = level1Arr[v].IndexOf( '`');
						output.Write("<td colspan=" + CalcColSpan( level1Arr, v));
						output.Write(" style='overflow: hidden");
						if( idx < 0)
							output.Write("; border-left: " + VerticalLine0);
						output.Write("'><span style='display: block; overflow: hidden'><nobr>");
						if( idx >= 0)
						{
							output.Write( "<span style='display: block; width: ");
							output.Write( level1Arr[v].Substring( 0, idx));
							output.Write( "; border-right: ");
							output.Write( VerticalLine0);
							output.Write( "'></span>");
						}
						output.Write( level1Arr[v].Substring( idx + 1).Replace( " ", "&nbsp;"));
						output.Write( "</nobr></div></td>");
					}
					v++;
				}
				output.Write( "</tr>");
			}
			output.Write( "<tr height=1px>");
			for( int v = 0; v < col;)
			{
				LineInfo vml = LineInfo.Empty;
				bool isSet = true;
				// Line rule shared by the ruler and the body: a bold line where a level-1 label
				// starts (when bold lines are on), a solid line where a level-0 label starts,
				// otherwise the dotted line. Cells without a level-0 label get no cell of their
				// own here because the previous label's colspan covers them.
				if( areBoldLines && level1Arr[v] != null)
					vml = VerticalLine0;
				else
				if( level0Arr[v] != null)
					vml = VerticalLine1;
				else
					isSet = false;
				if( isSet)
				{
					output.Write("<td colspan=" + CalcColSpan( level0Arr, v));
					output.Write(" style='overflow: hidden; border-left: " + vml);
					output.Write( ";'><div style='overflow: hidden;'><nobr>");
					output.Write( level0Arr[v]);
					output.Write( "</nobr></div></td>");
				}
				v++;
			}
			output.Write( "</tr>");
			output.Write( "<tr height=5px>");
			for( int v = 0; v < col; v++)
			{
				LineInfo vml;
				if( areBoldLines && level1Arr[v] != null)
					vml = VerticalLine0;
				else
				if( level0Arr[v] != null)
					vml = VerticalLine1;
				else
					vml = VerticalLine2;
				output.Write( "<td style='border-left: " + vml + ";border-bottom: " + HorizontalHeaderLine + ";'></td>");
			}
			output.Write( "</tr>");
			output.Write("</table></div>");
		}
		/// <summary>
		/// Renders the design-time grid. Column background colors come from the cached maps through
		/// MapCol, so with hidden free time each shown column takes the color of the raw column it
		/// stands for. Each visible row gets demoNcols + 1 cells, using the row's own height when
		/// set and RowHeight otherwise.
		/// </summary>
		void renderBody( HtmlTextWriter output)
		{
			CalcMaps();
			output.Write("<table cellpadding=0 cellspacing=0 style='border-collapse: collapse'>");
			for( int i = 0; i < demoNcols; i++)
			{
				Color c = getColColor( MapCol(i));
				if( c.IsEmpty)
					output.Write( "<col>");
				else
				{
					output.Write( "<col bgcolor=");
					output.Write( ColorTranslator.ToHtml( c));
					output.Write( '>');
				}
			}
			foreach( ResourceRow rr in visibleRows)
			{
				if( rr.bodyStyle != null)
					rr.BodyStyle.AddAttributesToRender( output, this);
				output.RenderBeginTag( HtmlTextWriterTag.Tr);
				for( int i = 0; i < demoNcols+1; i++)
				{
					output.Write("<td style='border-bottom: " + HorizontalLine + "; border-left: ");
					if( areBoldLines && level1Arr[i] != null)
						output.Write( VerticalLine0);
					else
					if( level0Arr[i] != null)
						output.Write( VerticalLine1);
					else
						output.Write( VerticalLine2);
					output.Write(";'><div style='width: ");
					if( isCollapsed(i))
						output.Write( CollapsedCellWidth);
					else
						output.Write( CellWidth);
					output.Write( ";height:");
					if( rr.Height.IsEmpty)
						output.Write( RowHeight);
					else
						output.Write( rr.Height);
					output.Write( "'></div></td>");
				}
				output.RenderEndTag();
			}
			output.Write("</table>");
		}
		/// <summary>
		/// Renders one header cell per resource column, with top and bottom header lines, left
		/// resource lines, and a right line only on the last column.
		/// </summary>
		void renderResHeader( HtmlTextWriter output)
		{
			output.Write("<div><table style='border-collapse: collapse; table-layout: fixed' cellpadding=0 cellspacing=0>");
			foreach( ResourceColumn column in Columns)
				output.Write( "<col width=" + column.Width + "/>");

			output.Write( "<tr>");
			for( int j = 0; j < Columns.Count; j++)
			{
				ResourceColumn column = Columns[ j];
				if( column.headerStyle != null)
					column.HeaderStyle.AddAttributesToRender( output, this);

				output.AddAttribute( HtmlTextWriterAttribute.Valign, "middle");
				output.AddStyleAttribute( "border-top", HorizontalHeaderLine.ToString());
				output.AddStyleAttribute( "border-bottom", HorizontalHeaderLine.ToString());
				output.AddStyleAttribute( "border-left", VerticalResourceLine.ToString());
				if( j == Columns.Count - 1)
					output.AddStyleAttribute( "border-right", VerticalResourceLine.ToString());
				output.RenderBeginTag( HtmlTextWriterTag.Td);
				output.Write("<div align=");
				output.Write( column.headerStyle == null ? HorizontalAlign.NotSet : column.HeaderStyle.HorizontalAlign);
				output.Write(" style='height: " + RowHeight);
				output.Write( "; width:" + column.Width + "; overflow: hidden'><nobr>");
				output.Write( column.Text + "</nobr></div>");
				output.RenderEndTag();
			}
			output.Write( "</tr>");
			output.Write("</table></div>");
		}
		
		/// <summary>
		/// Renders one table row per visible row, then a filler row of blank cells at RowHeight
		/// under the list.
		/// </summary>
		void renderResList( HtmlTextWriter output)
		{
			output.Write("<div><table style='border-collapse: collapse; table-layout: fixed' cellpadding=0 cellspacing=0>");
			foreach( ResourceColumn column in Columns)
				output.Write( "<col width=" + column.Width + "/>");

			foreach( ResourceRow row in visibleRows)
			{
				if( row.headerStyle != null)
					row.HeaderStyle.AddAttributesToRender( output, this);
				output.RenderBeginTag( HtmlTextWriterTag.Tr);
				for( int i = 0; i < Columns.Count; i++)
					renderColumn( output, row, i, Columns[i]);
				output.RenderEndTag();
			}
			output.Write( "<tr>");
			foreach(ResourceColumn column in Columns)
			{
				output.Write("<td><div style='width: ");
				output.Write( column.Width);
				output.Write(";height: ");
				output.Write( RowHeight);
				output.Write( "; overflow: hidden;'>&nbsp;</div></td>");
			}
			output.Write( "</tr>");
			output.Write("</table></div>");
		}
		/// <summary>
		/// Renders one resource cell. For a tree column the icon is chosen from the row state:
		/// expand or collapse for rows with children, the no-expand image for leaves. If any of the
		/// three custom URLs is set, only the custom URL is used, resolved for the client.
		/// Otherwise expanded or collapsed rows use embedded resource images and leaves get no
		/// icon. The row depth sets the number of indent cells, plus one when there is no icon so
		/// the text lines up; a depth-2 leaf without an icon gets 3 indent cells.
		/// </summary>
		void renderColumn( HtmlTextWriter output, ResourceRow row, int i, ResourceColumn column)
		{
			if( column.rowsStyle != null)
				column.RowsStyle.AddAttributesToRender( output, this);
			output.AddAttribute( HtmlTextWriterAttribute.Valign, "middle");
			output.AddStyleAttribute( "border-bottom", HorizontalLine.ToString());
			output.AddStyleAttribute( "border-left", VerticalResourceLine.ToString());
			if( i == Columns.Count - 1)
				output.AddStyleAttribute( "border-right", VerticalResourceLine.ToString());
			output.RenderBeginTag( HtmlTextWriterTag.Td);
			output.Write("<div style='width: ");
			output.Write( column.Width);
			output.Write("; height: ");
			if( row.Height.IsEmpty)
				output.Write( RowHeight);
			else
				output.Write( row.Height);
			if( column.ShowTree)
			{
				string url;
				string dataUrl = null;
				if( row.HasChildren())
				{
					url = row.Expanded ? column.ExpandImageUrl : column.CollapseImageUrl;
					dataUrl = row.Expanded ? "Expanded.jpg" : "Collapsed.jpg";
				}
				else
					url = column.NoExpandImageUrl;
				if( column.ExpandImageUrl != null || column.CollapseImageUrl != null || column.NoExpandImageUrl != null)
				{
					if( url != null)
						url = ResolveClientUrl( url);
				}
				else
				if( dataUrl != null)
					url = Page.ClientScript.GetWebResourceUrl( typeof(Scheduler), "PrivoTra.Web.Schedulers.Properties." + dataUrl);
				else
					url = null;
				output.Write("; overflow: hidden;'>");
				int DetailLevel = row.Deep;
				if( url == null)
					DetailLevel++;
				output.Write("<table style='width: 100%; height:100%; display: inline; border-collapse: collapse;'><tr>");
				for( int v = DetailLevel; --v >= 0; )
					output.Write("<td><div style='width: " + column.TreeIndent + "; overflow: hidden'></div></td>");
				if( url != null)
				{
					output.Write("<td align=center><div style='width: " + column.TreeIndent + "; overflow: hidden'><img name=go_img src='");
					output.Write( url);
					output.Write("' /></div></td>");
				}
				output.Write( "</td><td style='width: 100%'><div style='");
			}
			output.Write("; overflow: hidden; text-align: ");
			output.Write( column.rowsStyle == null ? HorizontalAlign.NotSet : column.RowsStyle.HorizontalAlign);
			output.Write("'>");
			// Empty or null text writes a non-breaking space so the cell keeps its height.
			string text = row.GetText( column.DataIndex);
			if( string.IsNullOrEmpty( text))
				output.Write( "&nbsp;");
			else
				output.Write( "<nobr>" + text + "</nobr>");
			if( column.ShowTree)
				output.Write("</div></td></tr></table>");
			output.Write( "</div>");
			output.RenderEndTag();
		}

		/// <summary>
		/// Style actually serialized as the default item style; rebuilt by InitRender.
		/// </summary>
		MouseRegionInfo defItemStyle;
		/// <summary>
		/// Tells RenderInitClientObject to emit the arrow image setup; it is set outside this
		/// class.
		/// </summary>
		internal bool areArrows;
		/// <summary>
		/// Per-column ruler labels at two levels; null means no label or line starts at that
		/// column.
		/// </summary>
		string[] level0Arr;
		string[] level1Arr;
		bool areBoldLines;

		/// <summary>
		/// Prepares the default item style for output. If the user's style has no back color, or no
		/// border, and no CSS class (or there is no style at all), a copy is made with white back
		/// color and/or a black border added. The user's own style is not changed. Otherwise the
		/// user's style is used as it is.
		/// </summary>
		void InitRender()
		{
			defItemStyle = defaultItemStyle;
			bool setBackColor = defaultItemStyle == null || defaultItemStyle.BackColor.IsEmpty && string.IsNullOrEmpty( defaultItemStyle.CssClass);
			bool setBorder = defaultItemStyle == null || defaultItemStyle.Border == LineInfo.Empty && string.IsNullOrEmpty( defaultItemStyle.CssClass);
			if( setBackColor || setBorder)
			{
				defItemStyle = new MouseRegionInfo( this, "DefaultItemClick", true);
				if( defaultItemStyle != null)
					defItemStyle.CopyFrom( DefaultItemStyle);
				if( setBackColor)
					defItemStyle.BackColor = Color.White;
				if( setBorder)
					defItemStyle.Border = new LineInfo( Color.Black);
			}
		}
		/// <summary>
		/// Turns the column colors into regions. Consecutive columns with the same non-empty color
		/// form a run, and runs are grouped by color; collapsed columns use Transparent as a marker
		/// and become regions in FreeTimeColor with Collapsed set. An empty color ends a run. For
		/// colors [empty, Y, Y, T, Y] the result is Y regions [1,3) and [4,5) and a collapsed
		/// region [3,4), since the end index is exclusive.
		/// </summary>
		void BuildRegions()
		{
			Dictionary<Color, Queue<FromToColumn>> runsByColor = new Dictionary<Color, Queue<FromToColumn>>();
			Color oldColor = Color.Empty;
			FromToColumn ftc = null;
			CalcMaps();
			for( int i = 0; i < NumberOfCols; i++)
			{
				Color c = isCollapsed(i) ? Color.Transparent : getColColor( MapCol( i));
				if( !c.IsEmpty)
				{
					if( c == oldColor)
						ftc.To = i;
					else
					{
						Queue<FromToColumn> q;
						if( !runsByColor.TryGetValue( c, out q))
							runsByColor[c] = q = new Queue<FromToColumn>(); 
						ftc = new FromToColumn( i);
						q.Enqueue( ftc);
					}
				}
				oldColor = c;
			}
			foreach( KeyValuePair<Color, Queue<FromToColumn>> pair in runsByColor)
			{
				bool collapsed = pair.Key == Color.Transparent;
				Color c = collapsed ? FreeTimeColor : pair.Key;
				foreach( FromToColumn run in pair.Value)
				{
					SchedulerRegion r = new SchedulerRegion( run.From, run.To + 1, c);
					r.Collapsed = collapsed;
					Regions.Add( r);
				}
			}
		}
		/// <summary>
		/// Inclusive start and end column of a run of equally colored columns.
		/// </summary>
		class FromToColumn
		{
			public int From;
			public int To;
			public FromToColumn( int column)
			{
				From = To = column;
			}
		}
		/// <summary>
		/// Overflow hidden and relative positioning come before the base attributes.
		/// </summary>
		protected override void AddAttributesToRender( HtmlTextWriter writer)
		{
			writer.AddStyleAttribute( HtmlTextWriterStyle.Overflow, "hidden");
			writer.AddStyleAttribute( HtmlTextWriterStyle.Position, "relative");
			base.AddAttributesToRender( writer);
		}
		protected override void OnInitialize()
		{
			base.OnInitialize();
			WebTools.RegisterGoScript( Page, typeof(Scheduler), null);
		}
		/// <summary>
		/// Emits markup only in the designer; at run time the client script builds the view from
		/// the serialized object.
		/// </summary>
		protected override void RenderContents( HtmlTextWriter writer)
		{
			if( DesignMode)
				renderMain( writer);
		}
		/// <summary>
		/// Order matters: InitRender prepares defItemStyle, which DefaultItemStyle returns while
		/// serializing, and BuildRegions fills Regions from the column maps before they are written
		/// out.
		/// </summary>
		protected override void SerializingControl()
		{
			base.SerializingControl();
			InitRender();
			InitRows();
			BuildRegions();
		}
		void InitRows()
		{
			foreach( ResourceRow row in Rows)
				row.InitRender();
		}
		/// <summary>
		/// Writes the client setup script. At least one resource column is required, otherwise this
		/// throws. Drag and resize modes are written only when they differ from OnlyMe. InitRuler
		/// receives the two label generators as function bodies. When arrows are used, three arrow
		/// image paths are tinted with LinkLine's ARGB color.
		/// </summary>
		protected override void RenderInitClientObject( StringBuilder script)
		{
			if( TraceData)
				WebTools.TraceLine( "===== ResourceScheduler data =====");
			if( Columns.Count == 0)
				throw new InvalidOperationException( Resources.ExNoColumns);
			StringBuilder level0Script = new StringBuilder();
			StringBuilder level1Script = new StringBuilder();
			resolution.GetLevel0ExprJS( this, level0Script);
			resolution.GetLevel1ExprJS( this, level1Script);
			if( DragItemMode != SchedulerItemDragMode.OnlyMe)
				script.AppendFormat( "dragItemMode=dragItem{0}Mode;", DragItemMode);
			if( ResizeBeginItemMode != SchedulerItemResizeMode.OnlyMe)
				script.AppendFormat( "resizeFirstItemMode=resizeItem{0}Mode;", ResizeBeginItemMode);
			if( ResizeEndItemMode != SchedulerItemResizeMode.OnlyMe)
				script.AppendFormat( "resizeLastItemMode=resizeItem{0}Mode;", ResizeEndItemMode);
			script.AppendFormat( @"InitRuler(function(sch,v){{{0}}},function(sch,v){{{1}}});", level0Script, level1Script);
			script.AppendLine();
			if( areArrows)
			{
				script.AppendFormat( @"InitArrows({0},{1},{2});",
					JScriptTools.QuoteString( HttpHandler.GetImagePath( "arr", "rt", "7", "7", LinkLine.Color.ToArgb().ToString( CultureInfo.InvariantCulture))),
					JScriptTools.QuoteString( HttpHandler.GetImagePath( "arr", "up", "7", "7", LinkLine.Color.ToArgb().ToString( CultureInfo.InvariantCulture))),
					JScriptTools.QuoteString( HttpHandler.GetImagePath( "arr", "dn", "7", "7", LinkLine.Color.ToArgb().ToString( CultureInfo.InvariantCulture)))
				);
				script.AppendLine();
			}
		}

		#region JSDoc methods
		/// <summary>
		/// Whole visible column containing dt: the floor of the exact value, so dates before
		/// FirstDateTime give negative columns.
		/// </summary>
		[JSDoc]
		public int CalcColumn( DateTime dt)
		{
			return (int)Math.Floor( CalcColumnExact( dt));
		}
		[JSDoc]
		public decimal CalcColumnExact( DateTime dt)
		{
			return CalcColumnExact( dt, false);
		}

		/// <summary>
		/// Converts dt to a fractional raw column from FirstDateTime, then to a visible column
		/// through UnMapCol.
		/// </summary>
		internal decimal CalcColumnExact( DateTime dt, bool rightAlign)
		{
			return UnMapCol( resolution.CalcColumn( this, FirstDateTime, dt), rightAlign);
		}
		/// <summary>
		/// Inverse of CalcColumnExact: the integer part is mapped from visible to raw and the
		/// fraction is kept, so with MapCol(3) = 7 the value 3.25 is converted at raw column 7.25.
		/// </summary>
		[JSDoc]
		public DateTime CalcDateTime( decimal column)
		{
			decimal floor = Math.Floor( column);
			int mappedColumn = MapCol( (int)floor);
			return resolution.CalcDateTime( this, FirstDateTime, mappedColumn + (column - floor));
		}
		/// <summary>
		/// Moves the range back one page. If both ends fall on the first of a month in different
		/// months, the range moves back by its length in whole months (first of month M to first of
		/// month M+3 gives 3 months); in column-count mode the count derived by CalcMaps is then
		/// reapplied, which restores count mode after the LastDateTime assignment. In end-date mode
		/// the range moves back by its own length. In count mode it moves back NumberOfCols raw
		/// columns when free time is visible, otherwise through calcBack, which counts only shown
		/// columns.
		/// </summary>
		[JSDoc]
		public void PressPreviousPage()
		{
			DateTime dt1 = FirstDateTime;
			DateTime dt2 = LastDateTime;
			if( dt1.Day == 1 && dt2.Day == 1 && (dt1.Year != dt2.Year || dt1.Month != dt2.Month))
			{
				int i = 12 * dt2.Year + dt2.Month - (12 * dt1.Year + dt1.Month);
				bool wasEndDateMode = useLastDateTime;
				FirstDateTime = dt1.AddMonths( -i);
				LastDateTime = dt1;
				if( !wasEndDateMode)
				{
					CalcMaps();
					NumberOfCols = nCols;
				}
			}
			else
			if( useLastDateTime)
			{
				FirstDateTime = dt1 - (dt2 - dt1);
				LastDateTime = dt1;
			}
			else
			if( FreeTimeMode == FreeTimeMode.Visible)
				FirstDateTime = resolution.CalcDateTime( this, dt1, -NumberOfCols);
			else
				FirstDateTime = calcBack();
			EventFirstDateTimeChanged.Invoke( EventArgs.Empty);
		}
		/// <summary>
		/// Moves the range forward one page. The old end always becomes the new start.
		/// Month-aligned ranges extend the end by the same number of months and restore count mode
		/// as PressPreviousPage does; end-date ranges extend by their length; in count mode moving
		/// the start is enough because the width stays nCols.
		/// </summary>
		[JSDoc]
		public void PressNextPage()
		{
			DateTime dt1 = FirstDateTime;
			DateTime dt2 = LastDateTime;
			FirstDateTime = dt2;
			if( dt1.Day == 1 && dt2.Day == 1 && (dt1.Year != dt2.Year || dt1.Month != dt2.Month))
			{
				int i = 12 * dt2.Year + dt2.Month - (12 * dt1.Year + dt1.Month);
				bool wasEndDateMode = useLastDateTime;
				LastDateTime = dt2.AddMonths( i);
				if( !wasEndDateMode)
				{
					CalcMaps();
					NumberOfCols = nCols;
				}
			}
			else
			if( useLastDateTime)
				LastDateTime = dt2 + (dt2 - dt1);
			EventFirstDateTimeChanged.Invoke( EventArgs.Empty);
		}
		#endregion

		#region FreeTime processing

		/// <summary>
		/// Finds the start date that puts the current FirstDateTime exactly nCols shown columns
		/// later when free time is hidden or collapsed. It walks backward one period at a time
		/// (day, week, or month multiple) from the day after FirstDateTime; columns there are
		/// negative relative to FirstDateTime. Within each period it goes from the newest column to
		/// the oldest, applying the same free-time and counting rules as CalcMaps, and returns the
		/// date of the column where the count reaches nCols.
		/// </summary>
		DateTime calcBack()
		{
			DateTime dt1 = FirstDateTime;
			DateTime dt2 = dt1.Date.AddDays(1d);
			int periodEnd = 0;
			int n = 0;
			bool prevFree = false;
			while( n < nCols)
			{
				DateTime dt;
				if( resolution.Resolution == TimeResolutions.Week)
					dt = dt2.AddDays( -7);
				else
				{
					int nm = resolution.TimeMonths;
					if( nm > 0)
						dt = dt2.AddMonths( -nm);
					else
						dt = dt2.AddDays( -1);
				}
				int col = calcCol(dt);
				if( col < periodEnd)
				{
					GetDayInfoEventArgs args = new GetDayInfoEventArgs( this, dt, (holidays != null));
					OnGetDayInfo( args);
					int bgn = col;
					int end = periodEnd;
					if( args.FreeDay)
						end = col;
					else
					if( resolution.UseWorkHours)
					{
						bgn = calcCol( dt + args.WorkHourBegin);
						end = calcCol( dt + args.WorkHourEnd);
					}
					for( int i = periodEnd; --i >= col;)
					{
						bool isFreeTime = bgn > i || i >= end;
						bool isToBeCounted = true;
						switch( FreeTimeMode)
						{
						case FreeTimeMode.Hidden:
							isToBeCounted = !isFreeTime;
							break;
						case FreeTimeMode.Collapsed:
							isToBeCounted = !isFreeTime || !prevFree;
							break;
						}
						if( isToBeCounted)
						{
							if( ++n >= nCols)
								return resolution.CalcDateTime( this, FirstDateTime, i);
						}
						prevFree = isFreeTime;
					}
				}
				dt2 = dt;
				periodEnd = col;
			}
			return dt2;
		}
		/// <summary>
		/// Drops the cached maps so the next reader rebuilds them through CalcMaps.
		/// </summary>
		void ResetMaps()
		{
			colsColor = null;
			colsFree = null;
			holidays = null;
			mapCols = null;
		}
		/// <summary>
		/// Builds the cached column maps once; a non-null colsColor means they are current.
		/// Starting at FirstDateTime's date, it walks period by period and asks GetDayInfo about
		/// each. A column is free when it falls outside the working hours, on a free day, or inside
		/// a collapsed region. Free columns get FreeTimeColor. Counting follows FreeTimeMode:
		/// Hidden skips free columns, and Collapsed counts only the first free column of a run and
		/// marks it collapsed. mapCols records the raw index of each counted column. Walking stops
		/// at nCols columns or at lastDateTime, and gives up after 100 years.
		/// </summary>
		void CalcMaps()
		{
			if( colsColor != null)
				return;
			colsColor = new List<Color>();
			colsFree = new List<bool>();
			if( resolution.Resolution >= TimeResolutions.OneDay)
				holidays = new List<bool>();
			if( FreeTimeMode != FreeTimeMode.Visible)
				mapCols = new List<int>();
			if( FreeTimeMode == FreeTimeMode.Collapsed)
				colsCollapsed = new List<bool>();
			calcRegionsFree();
			DateTime dt1 = FirstDateTime.Date;
			DateTime dtLimit = dt1.AddYears( 100);
			int last = 0;
			int n = 0;
			bool prevFree = false;
			while( true)
			{
				// The stop condition depends on the mode: the end date in end-date mode, the
				// column count otherwise.
				if( useLastDateTime ? dt1 >= lastDateTime : n >= nCols)
					break;
				if( dt1 > dtLimit)
					throw new InvalidOperationException( Resources.ExNoVisibleColumns);
				DateTime dt;
				if( resolution.Resolution == TimeResolutions.Week)
					dt = dt1.AddDays(7);
				else
				{
					int nm = resolution.TimeMonths;
					if( nm > 0)
						dt = dt1.AddMonths(nm);
					else
						dt = dt1.AddDays(1);
				}
				int col = calcCol(dt);
				GetDayInfoEventArgs args = new GetDayInfoEventArgs( this, dt1, (holidays != null));
				OnGetDayInfo( args);
				// By default the whole period is working time. A free day makes it all free (end
				// equals bgn). With work hours in use the window narrows; for a one-hour
				// resolution with 8:00 to 16:00 on the first day, columns 8 to 15 are working time
				// and 0 to 7 and 16 to 23 are free.
				int bgn = last;
				int end = col;
				if( args.FreeDay)
					end = last;
				else
				if( resolution.UseWorkHours)
				{
					bgn = calcCol( dt1 + args.WorkHourBegin);
					end = calcCol( dt1 + args.WorkHourEnd);
				}
				for( int i = last; i < col; i++)
				{
					bool isFreeTime = bgn > i || i >= end || getColFree( i);
					if( isFreeTime)
						setColColor( i, FreeTimeColor);
					bool isToBeCounted = true;
					switch( FreeTimeMode)
					{
					case FreeTimeMode.Hidden:
						isToBeCounted = !isFreeTime;
						break;
					case FreeTimeMode.Collapsed:
						isToBeCounted = !isFreeTime || !prevFree;
						// Only counted columns are recorded, so colsCollapsed is indexed by
						// visible column. A night from 16:00 to 8:00 counts just the 16:00 column,
						// flagged collapsed.
						if( isToBeCounted)
							colsCollapsed.Add( isFreeTime);
						break;
					}
					if( isToBeCounted)
					{
						if( mapCols != null)
							mapCols.Add( i);
						n++;
						if( useLastDateTime)
						{
							// The inner break ends only the current period; the outer check at the
							// top of the loop then ends the walk.
							if( resolution.CalcDateTime(this, FirstDateTime, i) >= lastDateTime)
								break;
						}
						else
						if( n >= nCols)
							break;
					}
					prevFree = isFreeTime;
				}
				if( holidays != null)
					holidays.Add( args.FreeDay);
				dt1 = dt;
				last = col;
			}
			// Derives whichever bound is not authoritative: the counted columns in end-date mode,
			// or the end of the last shown column (raw MapCol(n-1) + 1) in count mode.
			if( useLastDateTime)
				nCols = n;
			else
				lastDateTime = resolution.CalcDateTime( this, FirstDateTime, MapCol(n-1) + 1);
		}
		/// <summary>
		/// Marks as free the columns covered by collapsed regions that span all rows (no first or
		/// last row ID); starts before FirstDateTime are clamped to column 0.
		/// </summary>
		void calcRegionsFree()
		{
			foreach( SchedulerRegion region in Regions)
			{
				if( region.FirstRowID == null && region.LastRowID == null && region.Collapsed)
				{
					int i = calcCol(region.DateBegin);
					int j = calcCol(region.DateEnd);
					if( i < 0)
						i = 0;
					for( int k = i; k < j; k++)
						setColFree( k, true);
				}
			}
		}

		/// <summary>
		/// Raw column of dt measured from FirstDateTime, rounded down.
		/// </summary>
		internal int calcCol( DateTime dt)
		{
			return (int)Math.Floor( resolution.CalcColumn( this, FirstDateTime, dt));
		}
		/// <summary>
		/// Columns outside the list have no color and return Color.Empty.
		/// </summary>
		internal Color getColColor( int col)
		{
			return 0 <= col && col < colsColor.Count ? colsColor[col] : Color.Empty;
		}
		/// <summary>
		/// Grows the list with empty colors as needed. Only an empty slot is written, so the first
		/// color set for a column wins.
		/// </summary>
		internal void setColColor( int col, Color color)
		{
			while( col >= colsColor.Count)
				colsColor.Add( Color.Empty);
			if( colsColor[col].IsEmpty)
				colsColor[col] = color;
		}
		internal bool getColFree( int col)
		{
			return 0 <= col && col < colsFree.Count && colsFree[col];
		}
		/// <summary>
		/// Grows the list with false as needed before storing the flag.
		/// </summary>
		internal void setColFree( int col, bool free)
		{
			while( col >= colsFree.Count)
				colsFree.Add( false);
			colsFree[col] = free;
		}
		/// <summary>
		/// Visible to raw column. Identity when free time is visible or the column is negative.
		/// Past the end of mapCols it extrapolates one raw column per visible column: with mapCols
		/// holding 8 to 15 (8 entries), visible column 10 maps to 15 + 10 - 8 + 1 = 18.
		/// </summary>
		internal int MapCol( int col)
		{
			if( col < 0 || FreeTimeMode == FreeTimeMode.Visible)
				return col;
			CalcMaps();
			return col < mapCols.Count ? mapCols[col] : mapCols[mapCols.Count-1] + col - mapCols.Count + 1;
		}
		/// <summary>
		/// Raw to visible column, keeping the fraction. A raw column found in mapCols maps to its
		/// index. Otherwise the binary-search insertion point is used, which is the next shown
		/// column: with mapCols 8..15 then 32..39, raw 17.5 gives index 8, returned as 8.5.
		/// </summary>
		internal decimal UnMapCol( decimal col, bool rightAlign)
		{
			if( FreeTimeMode == FreeTimeMode.Visible)
				return col;
			CalcMaps();
			decimal floor = Math.Floor( col);
			int i = mapCols.BinarySearch( (int)floor);
			if( i < 0)
			{
				if( rightAlign)
					i = ~i;
				else
					i = ~i;
			}
			return i + col - floor;
		}
		/// <summary>
		/// Writes the JavaScript for MapCol. The offset mapCols[i] - i stays constant across each
		/// block of shown columns, so the code walks from the end and emits one guard per change of
		/// offset. For mapCols [8, 9, 32, 33] the offsets are 8, 8, 30, 30 and the output is
		/// "if(c&gt;=2)return c+30;return c+8;"; c = 1 gives 9 and c = 3 gives 33. With no map
		/// (free time visible) the mapping is the identity.
		/// </summary>
		string CalcMapJS()
		{
			if( mapCols == null)
				return "return c;";
			StringBuilder sb = new StringBuilder();
			int prev = mapCols[mapCols.Count-1] - (mapCols.Count-1);
			for( int i = mapCols.Count-1; --i >= 0; )
			{
				int j = mapCols[i] - i;
				if( j != prev)
				{
					sb.Append( "if(c>=");
					sb.Append( i+1);
					sb.Append( ")return c+");
					sb.Append( prev);
					sb.Append( ';');
					prev = j;
				}
			}
			sb.Append( "return c");
			if( prev > 0)
			{
				sb.Append( '+');
				sb.Append( prev);
			}
			sb.Append( ";");
			return sb.ToString();
		}
		/// <summary>
		/// Collapsed flags exist only in Collapsed mode and are indexed by visible column; anything
		/// else is not collapsed.
		/// </summary>
		internal bool isCollapsed( int column)
		{
			CalcMaps();
			return colsCollapsed != null && column < colsCollapsed.Count && colsCollapsed[column];
		}
		/// <summary>
		/// Holiday flags are built only for resolutions of one day or coarser, one entry per period
		/// walked by CalcMaps, and are looked up by whole days since FirstDateTime's date. Without
		/// flags, or past their end, the result is false.
		/// </summary>
		internal bool IsHoliday( DateTime dt)
		{
			CalcMaps();
			if( holidays == null)
				return false;
			int day = (int)(dt.Date - FirstDateTime.Date).TotalDays;
			return day < holidays.Count && holidays[day];
		}
		#endregion

		#region 3.0.10 changes

		/// <summary>
		/// Overridden only to hide the data-binding properties from the property grid and from
		/// designer serialization; behavior is the base class's.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object DataSource {
			get { return base.DataSource; }
			set { base.DataSource = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string DataSourceID {
			get { return base.DataSourceID; }
			set { base.DataSourceID = value; }
		}

		/// <summary>
		/// Cached maps built by CalcMaps and cleared by ResetMaps; colsColor is also the flag that
		/// tells whether the maps are current.
		/// </summary>
		List<bool> holidays;
		List<int> mapCols;
		List<bool> colsCollapsed;
		List<Color> colsColor;
		List<bool> colsFree;
		
		#endregion
	}
}
