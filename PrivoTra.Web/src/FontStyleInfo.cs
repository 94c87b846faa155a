/*
 * Exposes a control's font settings as typed properties stored as CSS-style entries in a shared
 * DataBag. The class holds no values of its own, so any instance wrapping the same bag sees and
 * changes the same entries. Setting a property to its default removes the bag entry instead of
 * storing it. The three decoration flags share one text-decoration string: each setter reads the
 * other two flags and rebuilds the whole string through decoration.
 */
using System;
using System.Globalization;
using System.Web;
using System.Security.Permissions;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

namespace PrivoTra.Web {
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show this object as expandable
	/// sub-properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public sealed class FontStyleInfo {

		/// <summary>
		/// Backing store for every property; it is supplied by the owner and never replaced.
		/// </summary>
		private DataBag bag;

		/// <summary>
		/// Internal, so only code in this assembly can bind an instance to a bag.
		/// </summary>
		internal FontStyleInfo(DataBag bag) {
			this.bag = bag;
		}

		/// <summary>
		/// Joins the first font name and the invariant-culture size, dropping the separator when
		/// either is empty, for example "Arial" and 12pt give "Arial, 12pt". An unset size gives
		/// just the name.
		/// </summary>
		public override string ToString() {
			string size = Size.ToString(CultureInfo.InvariantCulture);
			string name = Name;
			if (size.Length == 0) {
				return name;
			}
			if (name.Length != 0) {
				return name + ", " + size;
			}
			return size;
		}

		#region Bold
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Whether the font is bold.")]
		public bool Bold {
			// Only the exact value "bold" counts, so a stored weight such as "700" reads as false.
			get {
				return bag.GetValue(StyleType.Font, "font-weight", "") == "bold";
			}
			set {
				if(value) {
					bag.SetValue(StyleType.Font, "font-weight", "bold");
				}
				else {
					bag.ResetValue(StyleType.Font, "font-weight");
				}
			}
		}
		#endregion

		#region Italic
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Whether the font is italic.")]
		public bool Italic {
			get {
				return bag.GetValue(StyleType.Font, "font-style", "") == "italic";
			}
			set {
				if(value) {
					bag.SetValue(StyleType.Font, "font-style", "italic");
				}
				else {
					bag.ResetValue(StyleType.Font, "font-style");
				}
			}
		}
		#endregion

		#region Name
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(FontConverter.FontNameConverter))]
		[NotifyParentProperty(true)]
		[Category("Appearance")]
		[DefaultValue("")]
		[Description("The preffered font to be used to render the control.")]
		public string Name {
			get {
				// Gives the first entry of the font-family list, or an empty string when no family
				// is stored.
				string[] names = Names;
				if (names.Length > 0) {
					return names[0];
				}
				return string.Empty;
			}
			set {
				if(value == null) throw new ArgumentNullException("value");
				// An empty name clears the whole family list, while any other name replaces the
				// list with that one entry.
				if(value.Length == 0) {
					Names = null;
				}
				else {
					Names = new string[] { value };
				}
			}
		}
		#endregion

		#region Names
		[TypeConverter(typeof(FontNamesConverter))]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor("System.Windows.Forms.Design.StringArrayEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		[Category("Appearance")]
		[Description("Sequence of fonts that can be used to render the control.")]
		public string[] Names {
			get {
				// Split does not trim entries, so a stored "Arial, Verdana" yields " Verdana" with
				// its leading space.
				string s = bag.GetValue(StyleType.Font, "font-family", null);
				if (String.IsNullOrEmpty(s)) {
					return new string[0];
				}
				return s.Split(',');
			}
			set {
				if (value == null || value.Length == 0) {
					bag.ResetValue(StyleType.Font, "font-family");
				} else {
					// Entries are joined with a bare comma, so a name that itself contains a comma
					// splits into two entries when read back.
					bag.SetValue(StyleType.Font, "font-family", String.Join(",", value));
				}
			}
		}

		/// <summary>
		/// The designer calls ShouldSerializeNames because Names has no DefaultValue. Only Names is
		/// persisted, since Name is hidden from serialization.
		/// </summary>
		public bool ShouldSerializeNames() {
			return !String.IsNullOrEmpty(bag.GetValue(StyleType.Font, "font-family", null));
		}
		#endregion

		#region Overline
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Whether the font contains an overline.")]
		public bool Overline {
			get {
				// This is a substring test, so the flag is true wherever "overline" appears in the
				// decoration string.
				return bag.GetValue(StyleType.Text, "text-decoration", "").IndexOf("overline", StringComparison.Ordinal) >= 0;
			}
			set {
				// Reads the current string so the strikeout and underline flags survive when only
				// overline changes.
				string v = bag.GetValue(StyleType.Text, "text-decoration", "");
				decoration(value, v.IndexOf("line-through", StringComparison.Ordinal) >= 0, v.IndexOf("underline", StringComparison.Ordinal) >= 0);
			}
		}
		#endregion

		#region Strikeout
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Whether the font has a strike through it.")]
		public bool Strikeout {
			get {
				return bag.GetValue(StyleType.Text, "text-decoration", "").IndexOf("line-through", StringComparison.Ordinal) >= 0;
			}
			set {
				string v = bag.GetValue(StyleType.Text, "text-decoration", "");
				decoration(v.IndexOf("overline", StringComparison.Ordinal) >= 0, value, v.IndexOf("underline", StringComparison.Ordinal) >= 0);
			}
		}
		#endregion

		#region Underline
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Whether the font is underlined.")]
		public bool Underline {
			get {
				return bag.GetValue(StyleType.Text, "text-decoration", "").IndexOf("underline", StringComparison.Ordinal) >= 0;
			}
			set {
				string v = bag.GetValue(StyleType.Text, "text-decoration", "");
				decoration(v.IndexOf("overline", StringComparison.Ordinal) >= 0, v.IndexOf("line-through", StringComparison.Ordinal) >= 0, value);
			}
		}
		#endregion

		#region decoration 
		/// <summary>
		/// Rebuilds the decoration string from all three flags in a fixed order. For example,
		/// overline and underline give "overline underline " and then "overline underline" after
		/// the trailing space is cut.
		/// </summary>
		private void decoration(bool overline, bool strikeout, bool underline) {

			string v = "";

			if (overline) {
				v += "overline ";
			}

			if (strikeout) {
				v += "line-through ";
			}

			if (underline) {
				v += "underline ";
			}

			// If no flag is set, the entry is removed instead of being stored as an empty string.
			if (string.IsNullOrEmpty(v)) {
				bag.ResetValue(StyleType.Font, "text-decoration");
			}
			else {
				bag.SetValue(StyleType.Font, "text-decoration", v.Substring(0, v.Length - 1));
			}
		}
		#endregion

		#region Size
		[NotifyParentProperty(true)]
		[DefaultValue(typeof(FontUnit), "")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("Appearance")]
		[Description("The size of the font.")]
		public FontUnit Size {
			get {
				string v = bag.GetValue(StyleType.Font, "font-size", null);
				if (String.IsNullOrEmpty(v)) {
					return FontUnit.Empty;
				}
				// Parsing with the invariant culture matches how the setter stores the size, so
				// decimal sizes survive whatever culture the thread uses.
				return FontUnit.Parse(v, CultureInfo.InvariantCulture);
			}
			set {
				// Only explicit unit sizes are range-checked, because named sizes such as Large
				// carry no numeric value.
				if (value.Type == FontSize.AsUnit) {
					if (value.Unit.Value < 0.0) {
						throw new ArgumentOutOfRangeException("value");
					}
				}

				if (value.IsEmpty) {
					bag.ResetValue(StyleType.Font, "font-size");
				}
				else {
					bag.SetValue(StyleType.Font, "font-size", value.ToString(CultureInfo.InvariantCulture));
				}
			}
		}
		#endregion
	}
}
