using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using PrivoTra.Core;
using PrivoTra.Web.Schedulers.Design;
using PrivoTra.Web.Schedulers.Properties;
using PrivoTra.Web.Serialization;

namespace PrivoTra.Web.Schedulers {
	/// <summary>
	/// SchedulerItem class represents a rectangle on a scheduler cell holding time-mapped activities.
	/// </summary>
	[DesignTimeVisible( false )]
	[ToolboxItem( false )]
	[ParseChildren( true )]
	[DebuggerDisplay( "{Text}" )]
	[DefaultProperty( "Text" )]
	[SchedulerItem.MySerializable]
	[JSDoc]
	public class SchedulerItem {
		
		private string		displayText;
		private string		tooltip;
		internal ResourceRow row;
		private int			layer;
		private RegionInfo	style;
		private string[]	linkToIDs;
		private string		text = "";
		private string		itemID = "";
		private DateTime	dateBegin = DateTime.MinValue;
		private DateTime	dateEnd = DateTime.MinValue;
		private object		tag;
		internal int		nItem;
		internal int		nCount;

		private SchedulerItemAllows allows = SchedulerItemAllows.All;

		/// <summary>
		/// Adds the internal nItem and nCount values to the client serialization under the names
		/// NItem and NCount, since they have no public properties.
		/// </summary>
		internal sealed class MySerializableAttribute : JScriptSerializableAttribute {

			protected override void Initialize( JScriptSerializer serializer ) {
				serializer.Add<SchedulerItem, int>( "NItem", JScriptSerializableAttribute.Serializable,
					delegate( SchedulerItem instance ) { return instance.nItem; }
				);
				serializer.Add<SchedulerItem, int>( "NCount", JScriptSerializableAttribute.Serializable,
					delegate( SchedulerItem instance ) { return instance.nCount; }
				);
			}
		}

		/// <summary>
		/// Initializes a new instance of SchedulerItem class.
		/// </summary>
		[DebuggerStepThrough]
		public SchedulerItem() {
		}

		[DebuggerStepThrough, ExcludeFromCodeCoverage]
		public SchedulerItem( string text ) {
			this.text = text;
		}

		[DebuggerStepThrough, ExcludeFromCodeCoverage]
		public SchedulerItem( string text, DateTime dateBegin, DateTime dateEnd ) {
			this.text = text;
			this.dateBegin = dateBegin;
			this.dateEnd = dateEnd;
		}

		[DebuggerStepThrough]
		public override string ToString() {
			return this.Text;
		}

		[Browsable( false ), JSDoc]
		public Scheduler Scheduler {
			get {
				if( this.row == null ) return null;
				return this.row.Scheduler;
			}
		}

		/// <summary>
		/// Used by the column-based properties, which need a scheduler to convert between columns
		/// and dates; throws while the item has no row or the row has no scheduler.
		/// </summary>
		private Scheduler forceScheduler {
			[DebuggerStepThrough]
			get {
				var scheduler = this.Scheduler;
				if( scheduler == null ) throw new InvalidOperationException( Resources.ExSchedulerIsNotAssigned );
				return scheduler;
			}
		}

		/// <summary>
		/// Gets or sets a text to be displayed in a rectangle.
		/// </summary>
		/// <value>A text to be displayed (by default <see langword="null"/>).</value>
		[DefaultValue( ( string )null )]
		[Category( "Appearance" )]
		[Description( "A text to be displayed in a rectangle." )]
		[Localizable( true )]
		[JScriptSerializable, JSDoc]
		public string DisplayText {
			[DebuggerStepThrough]
			get { return this.displayText; }
			// An empty string is stored as null, so the two never differ after assignment.
			[DebuggerStepThrough]
			set { this.displayText = String.IsNullOrEmpty( value ) ? null : value; }
		}

		/// <summary>
		/// Gets or sets text displayed by a browser when a mouse cursor is placed over an item object rectangle.
		/// </summary>
		/// <value>A text to be displayed (by default null).</value>
		[DefaultValue( ( string )null )]
		[Category( "Appearance" )]
		[Description( "Contains text displayed by a browser when a mouse cursor is placed over an item object rectangle." )]
		[Localizable( true )]
		[JScriptSerializable]
		public string Tooltip {
			[DebuggerStepThrough]
			get { return this.tooltip; }
			[DebuggerStepThrough]
			set { this.tooltip = String.IsNullOrEmpty( value ) ? null : value; }
		}

		/// <summary>
		/// Gets the <see cref="ResourceRow">ResourceRow</see> object of the assigned item.
		/// </summary>
		/// <value>Assigned resource.</value>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[TypeConverter( typeof( ResourceRowConverter ) )]
		[JSDoc( GetAndSet=true )]
		[Description( "Contains a ResourceRow object, a SchedulerItem object is assigned to." )]
		[Category( "Data" )]
		public ResourceRow Row {
			[DebuggerStepThrough]
			get { return this.row; }
		}

		/// <summary>
		/// Gets or sets a set of flags controlling behavior of the SchedulerItem.
		/// </summary>
		/// <value>A set of flags.</value>
		/// <remarks>The default value is <see cref="SchedulerItemAllows.All">All</see>.</remarks>
		[DefaultValue( SchedulerItemAllows.All )]
		[TypeConverter( typeof( FlagsConverter ) )]
		[Description( "Contains a set of flags controlling behavior of an object." )]
		[Category( "Behavior" )]
		[JScriptSerializable, JSDoc( GetOnly = true )]
		public SchedulerItemAllows Allows {
			[DebuggerStepThrough]
			get { return this.allows; }
			[DebuggerStepThrough]
			set { this.allows = value; }
		}

		/// <summary>
		/// Gets or sets the grouping layer number intends for controlling placing overlapping scheduler item rectangles.
		/// </summary>
		/// <value>The layer number (0 by default).</value>
		[DefaultValue( 0 )]
		[Category( "Behavior" )]
		[Description( "The grouping layer number intends for controlling placing overlapping scheduler item rectangles." )]
		[JScriptSerializable, JSDoc]
		public int Layer {
			[DebuggerStepThrough]
			get { return this.layer; }
			[DebuggerStepThrough]
			set { this.layer = value; }
		}

		/// <summary>
		/// Gets a drawing style to be used when displaying a scheduler item.
		/// </summary>
		/// <value>The <see cref="RegionInfo">RegionInfo</see> object if not <see langword="null"/>.</value>
		[Category( "Appearance" )]
		[Description( "Determines a style to be used when displaying an object in a control." )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[JScriptSerializable( InnerValues = true )]
		public RegionInfo Style {
			get {
				// Created on demand, except while the scheduler is serializing, so an unused style
				// stays null and is not written out.
				if( this.style == null && ( this.Scheduler == null || !this.Scheduler.DuringSerialization ) ) this.style = new RegionInfo( true );
				return this.style;
			}
		}

		/// <summary>
		/// Gets or sets a text displayed on the item.
		/// </summary>
		/// <value>A text (by default <c>string.Empty</c>).</value>
		[Description( "Determines a text being a value of an object that is edited on a control and can be displayed." )]
		[DefaultValue( "" )]
		[Category( "Data" )]
		[Localizable( true )]
		[JScriptSerializable, JSDoc]
		public string Text {
			[DebuggerStepThrough]
			get { return this.text; }
			[DebuggerStepThrough]
			set { this.text = String.IsNullOrEmpty( value ) ? "" : value; }
		}

		/// <summary>
		/// Gets or sets a unique identifier allowing to search for a item object.
		/// </summary>
		/// <value>An identifier string. By default an empty string.</value>
		/// <exception cref="ArgumentNullException">The value is <see langword="null"/>.</exception>
		[DefaultValue( "" )]
		[Category( "Data" )]
		[Description( "Additional unique identifier passed between a server and a client allowing to search for an object." )]
		[JScriptSerializable, JSDoc( GetOnly=true )]
		public string ItemID {
			get { return this.itemID; }
			set {
				if( value == null ) throw new ArgumentNullException( "value" );
				// The scheduler-wide identifier map is dropped before the new value is stored; the
				// next lookup rebuilds it from the current identifiers.
				if( this.row != null && this.row.Scheduler != null ) this.row.Scheduler.Items.Resync();

				this.itemID = value;
			}
		}

		/// <summary>
		/// Gets or sets a start date of the SchedulerItem.
		/// </summary>
		/// <value><see cref="DateTime">DateTime</see> object (by default <c>DateTime.MinValue</c>).</value>
		[DefaultValue( typeof( DateTime ), "" )]
		[Category( "Data" )]
		[Description( "Determines this SchedulerItem object's start date." )]
		[JScriptSerializable, JSDoc]
		public DateTime DateBegin {
			[DebuggerStepThrough]
			get { return this.dateBegin; }
			[DebuggerStepThrough]
			set { this.dateBegin = value; }
		}

		/// <summary>
		/// Gets or sets an end date of the SchedulerItem.
		/// </summary>
		/// <value><see cref="DateTime">DateTime</see> object (by default <c>DateTime.MinValue</c>).</value>
		[DefaultValue( typeof( DateTime ), "" )]
		[Category( "Data" )]
		[Description( "Determines this SchedulerItem object's end date." )]
		[JScriptSerializable, JSDoc]
		public DateTime DateEnd {
			[DebuggerStepThrough]
			get { return this.dateEnd; }
			[DebuggerStepThrough]
			set { this.dateEnd = value; }
		}

		/// <summary>
		/// Gets or sets an exact date and time (including a fraction of a column) of the SchedulerItem start.
		/// </summary>
		/// <value>
		/// A number of the column. The integral part is the column number. The fractional part is the position divided by
		/// column width and its possible zoom.
		/// </value>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[JSDoc]
		[JScriptSerializable( JScriptSerializeOptions.ReadOnly )]
		public decimal FirstColumn {
			[DebuggerStepThrough]
			get { return forceScheduler.CalcColumnExact( this.dateBegin, true ); }
			[DebuggerStepThrough]
			set { this.dateBegin = forceScheduler.CalcDateTime( value ); }
		}

		/// <summary>
		/// Gets or sets an exact date and time (including a fraction of a column) of the SchedulerItem end.
		/// </summary>
		/// <value>
		/// A number of the column. The integral part is the column number. The fractional part is the position divided by
		/// column width and its possible zoom.
		/// </value>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[JSDoc]
		[JScriptSerializable( JScriptSerializeOptions.ReadOnly )]
		public decimal LastColumn {
			[DebuggerStepThrough]
			get { return forceScheduler.CalcColumnExact( this.dateEnd, false ); }
			[DebuggerStepThrough]
			set {
				// int.MaxValue is refused as an end column; other values are converted by the
				// scheduler.
				if( value == int.MaxValue ) throw new ArgumentOutOfRangeException( "value" );
				this.dateEnd = forceScheduler.CalcDateTime( value );
			}
		}

		/// <summary>
		/// Gets or sets a table of identifiers of ScheduledItem objects connected with this object.
		/// </summary>
		/// <value>A string array (by default <see langword="null"/>).</value>
		[DefaultValue( ( string )null )]
		[Category( "Data" )]
		[Description( "A table of identifiers of SchedulerItem objects connected with this object." )]
		[TypeConverter( typeof( StringArrayConverter ) )]
		[JScriptSerializable]
		public string[] LinkToIDs {
			get { return this.linkToIDs; }
			[DebuggerStepThrough]
			set { this.linkToIDs = value == null || value.Length == 0 || ( value.Length == 1 && String.IsNullOrEmpty( value[0] ) ) ? null : value; }
		}

		/// <summary>
		/// Gets or sets additional data.
		/// </summary>
		/// <value>Any object or <see langword="null"/>.</value>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public object Tag {
			[DebuggerStepThrough]
			get { return this.tag; }
			[DebuggerStepThrough]
			set { this.tag = value; }
		}

		internal void InitRender() {
			// Every rendered item needs an identifier, and one linked item causes arrows to be
			// drawn for the whole scheduler.
			if( String.IsNullOrEmpty( this.ItemID ) ) throw new InvalidOperationException( Resources.ExItemIDRequired );
			if( this.LinkToIDs != null ) this.Scheduler.areArrows = true;
		}
	}
}
