/*
 * Describes a border line as style, width and color, with a text form such as "1px Black Solid"
 * that ToString writes and Parse reads back. Equality and hashing depend only on those three
 * parts. The nested Converter turns strings into a LineInfo and exposes the three parts as
 * editable sub-properties. Since the struct has no setters, edited parts come back as a new value
 * through CreateInstance.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Globalization;

namespace PrivoTra.Web
{
	/// <summary>
	/// HTML スタイルに記録可能な線情報を表現します。
	/// </summary>
	[TypeConverter(typeof(Converter))]
	public struct LineInfo : IEquatable<LineInfo>
	{
		private BorderStyle style;
		private Unit width;
		private Color color;
		/// <summary>
		/// BorderStyle.Solid, 幅 1px の線を、
		/// 指定した色 <paramref name="color"/> で表す
		/// <see cref="LineInfo"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public LineInfo(Color color)
			: this(BorderStyle.Solid, Unit.Pixel(1), color)
		{
		}
		/// <summary>
		/// BorderStyle.Solid, 指定した幅 <paramref name="width"/> の線を、
		/// 指定した色 <paramref name="color"/> で表す
		/// <see cref="LineInfo"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public LineInfo(Unit width, Color color)
			: this(BorderStyle.Solid, width, color)
		{
		}
		/// <summary>
		/// 指定したスタイル <paramref name="style"/>、幅 <paramref name="width"/>、
		/// 色 <paramref name="color"/> の線を表す
		/// <see cref="LineInfo"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public LineInfo(BorderStyle style, Unit width, Color color)
		{
			this.style = style;
			this.width = width;
			this.color = color;
		}
		public bool Equals(LineInfo other)
		{
			return Style == other.Style && Width == other.Width &&
				Color == other.Color;
		}
		public static bool operator ==(LineInfo v1, LineInfo v2)
		{
			return v1.Equals(v2);
		}
		public static bool operator !=(LineInfo v1, LineInfo v2)
		{
			return !v1.Equals(v2);
		}
		public override bool Equals(object obj)
		{
			if (!(obj is LineInfo))
				return false;
			return Equals((LineInfo)obj);
		}
		public override int GetHashCode()
		{
			// Uses only the three compared parts, so equal values always give equal hashes.
			return ((int)Style) | (Width.GetHashCode() * 11) | (Color.GetHashCode() * 23);
		}
		public override string ToString()
		{
			return ToString(CultureInfo.CurrentCulture);
		}
		public string ToString(CultureInfo culture)
		{
			// A fully unset line writes as "", which Parse turns back into Empty.
			if (width.IsEmpty && style == BorderStyle.NotSet && color.IsEmpty)
				return "";
			// Unset parts get defaults: width Dashed 2px with no color writes as "2px Black
			// Dashed", since ToHtml gives the name for a known color.
			Unit w = width.IsEmpty ? Unit.Pixel(0) : width;
			Color c = color.IsEmpty ? Color.Black : color;
			// A NotSet style leaves out the third part, giving a two-part string.
			string s = style == BorderStyle.NotSet ? "" : " " + style.ToString();
			return w.ToString(culture) + " " + System.Drawing.ColorTranslator.ToHtml(c) + s;
		}
		public static LineInfo Parse(string s)
		{
			return Parse(s, CultureInfo.CurrentCulture);
		}
		public static LineInfo Parse(string s, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(s))
				return Empty;
			// Parts are split on single spaces, so extra spaces change the count and fail the
			// check below.
			string[] parts = s.Split(' ');
			if (parts.Length != 3 && parts.Length != 2)
				throw new ArgumentException(Properties.Resources.ExInvalidLineInfoString, "s");
			// A two-part string has no style and gets NotSet; the style name matches
			// case-insensitively, so "solid" works.
			BorderStyle style
				= parts.Length == 2 ? BorderStyle.NotSet
				: (BorderStyle)Enum.Parse(typeof(BorderStyle), parts[2], true);
			return new LineInfo(
				style,
				Unit.Parse(parts[0], culture),
				System.Drawing.ColorTranslator.FromHtml(parts[1]));
		}

		/// <summary>
		/// 線のスタイルを取得します。
		/// </summary>
		[DefaultValue(BorderStyle.None)]
		[Category("Appearance")]
		[NotifyParentProperty(true)]
		[Description("A line style compatible with HTML styles.")]
		public BorderStyle Style { get { return style; } }

		/// <summary>
		/// 線の幅を取得します。
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[NotifyParentProperty(true)]
		[Description("Line width in units compatible with HTML.")]
		public Unit Width { get { return width; } }

		/// <summary>
		/// 線の色を取得します。
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "")]
		[NotifyParentProperty(true)]
		[Description("Line color compatibile with HTML.")]
		public Color Color { get { return color; } }

		/// <summary>
		/// All parts unset; ToString gives "" and Parse of "" or null returns this value.
		/// </summary>
		public static readonly LineInfo Empty = new LineInfo(BorderStyle.NotSet, Unit.Empty, Color.Empty);

		internal class Converter : ExpandableObjectConverter
		{
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return base.CanConvertTo(context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}
			/// <summary>
			/// A string is parsed with the converter's culture, which governs how the width unit is
			/// read.
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				string text = value as string;
				if (text != null)
				{
					return Parse(text, culture);
				}
				return base.ConvertFrom(context, culture, value);
			}
			/// <summary>
			/// Each descriptor holds a copy of one part; edits change the copy, and because
			/// GetCreateInstanceSupported returns true the designer builds a new LineInfo through
			/// CreateInstance.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				LineInfo lineInfo = (LineInfo)value;
				PropertyDescriptor[] pdv = new PropertyDescriptor[3] {
				new MyPropertyDescriptor<BorderStyle>("Style", lineInfo.Style),
				new MyPropertyDescriptor<Unit>("Width", lineInfo.Width),
				new MyPropertyDescriptor<Color>("Color", lineInfo.Color) };
				return new PropertyDescriptorCollection(pdv);
			}
			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
			{
				// All three keys must be present with matching types, or the casts throw.
				return new LineInfo(
					(BorderStyle)propertyValues["Style"],
					(Unit)propertyValues["Width"],
					(Color)propertyValues["Color"]);
			}
			/// <summary>
			/// Keeps its value inside the descriptor itself and ignores the component passed to
			/// GetValue and SetValue.
			/// </summary>
			private class MyPropertyDescriptor<T> : PropertyDescriptor
			{
				private T currentValue;
				public MyPropertyDescriptor(string name, T currentValue) : base(name, null)
				{
					this.currentValue = currentValue;
				}
				public override bool CanResetValue(object component)
				{
					return false;
				}
				public override Type ComponentType
				{
					get
					{
						return typeof(LineInfo);
					}
				}
				public override object GetValue(object component)
				{
					return currentValue;
				}
				public override bool IsReadOnly
				{
					get
					{
						return false;
					}
				}
				public override Type PropertyType
				{
					get
					{
						return typeof(T);
					}
				}
				public override void ResetValue(object component)
				{
				}
				public override void SetValue(object component, object value)
				{
					currentValue = (T)value;
					OnValueChanged(component, EventArgs.Empty);
				}
				public override bool ShouldSerializeValue(object component)
				{
					// The parts are not serialized one by one; the value is carried as a whole.
					return false;
				}
			}
		}
	}
}
