/*
 * Lets a design-time property grid show and pick a ResourceRow as text. ConvertTo writes a row as
 * its ResourceID, " : " and its ToString, and ConvertFrom reads the part before " : " back as a
 * key into the owning scheduler's Rows. GetScheduler finds that scheduler through the edited
 * object, which may be a SchedulerRegion or a SchedulerItem. GetStandardValues fills the drop-down
 * with a null entry followed by every row, nested ones included, and marks the list exclusive so
 * only those values can be chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;

namespace PrivoTra.Web.Schedulers.Design {
	sealed class ResourceRowConverter : TypeConverter {
		[DebuggerStepThrough]
		private static Scheduler GetScheduler( ITypeDescriptorContext context ) {
			// A null context, or an instance of any other type, gives null. ConvertFrom then
			// defers to the base converter, and GetStandardValues offers only the null entry.
			if( context != null ) {
				var region = context.Instance as SchedulerRegion;
				if( region != null ) return region.Scheduler;
				var item = context.Instance as SchedulerItem;
				if( item != null ) return item.Scheduler;
				}
			return null;
		}

		[DebuggerStepThrough]
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType ) {
			if( sourceType == typeof( string ) && context != null ) return true;
			return base.CanConvertFrom( context, sourceType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value ) {
			string text = value as string;
			Scheduler scheduler = GetScheduler( context );
			if( text != null && scheduler != null ) {
				// "<null>" is what ConvertTo writes for a null row, so it maps back to null here.
				if( text == "<null>" ) return null;
					// A row with ResourceID "R1" shown as "Room A" reads as "R1 : Room A". That
					// text is cut at the first " : " to "R1", which becomes the key into Rows.
					int i = text.IndexOf( " : ", StringComparison.Ordinal );
					if( i >= 0 ) {
						text = text.Substring( 0, i );
						return scheduler.Rows[text];
						}
				}

			return base.ConvertFrom( context, culture, value );
		}

		[DebuggerStepThrough]
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType ) {
			if( destinationType == typeof( string ) ) return true;
			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType ) {
			if( destinationType == typeof( string ) ) {
				ResourceRow row = value as ResourceRow;
				if( row != null ) return row.ResourceID + " : " + row.ToString();
				return "<null>";
				}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		[DebuggerStepThrough]
		public override bool GetStandardValuesSupported( ITypeDescriptorContext context ) {
			return true;
		}

		[DebuggerStepThrough]
		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context ) {
			return true;
		}

		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context ) {
			List<ResourceRow> list = new List<ResourceRow>();
			list.Add( null );
			Scheduler scheduler = GetScheduler( context );
			if( scheduler != null ) list.AddRange( scheduler.Rows.AllWithChildren );
			return new StandardValuesCollection( list );
		}
	}
}
