/*
 * Renders a menu bar as a padded table, reusing ContextMenuBox's items, data binding and client
 * serialization while switching on AllowRender and making Horizontal editable in the designer. At
 * run time the table holds one empty cell; in design mode that cell previews the declared items
 * plus one level of data-source items, laid out in a row or a column.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Drawing;
using System.Drawing.Design;
using PrivoTra.Web.Serialization;

namespace PrivoTra.Web
{
	/// <include path='docs/doc[@for="MenuBox"]/*' file='Doc/Web/all.xml'/>
	[ToolboxData("<{0}:MenuBox runat=server width=100% BackColor=\"#ACC8F6\" Font-Names=\"Tahoma\" Font-Size=\"8pt\" Horizontal=\"True\"></{0}:MenuBox>")]
	[JScriptSerializable]
	[ParseChildren(true)]
	[DefaultEvent("Command")]
	[DefaultProperty("Items")]
	public class MenuBox : ContextMenuBox
	{
		/// <include path='docs/doc[@for="MenuBox.MenuBox"]/*' file='Doc/Web/all.xml'/>
		public MenuBox()
			: base("MenuBox")
		{ }

		/// <include path='docs/doc[@for="MenuBox.Horizontal"]/*' file='Doc/Web/all.xml'/>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Determines an appearance of a menu. ")]
		public new bool Horizontal
		{
			get { return base.Horizontal; }
			set { base.Horizontal = value; }
		}

		/// <include path='docs/doc[@for="MenuBox.AddAttributesToRender"]/*' file='Doc/Web/all.xml'/>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "1px");
		}

        /// <summary>
        /// True makes the inherited Render call the base table rendering instead of the path that
        /// writes only the hidden image.
        /// </summary>
        internal override bool AllowRender
        {
            get { return true; }
        }

		/// <include path='docs/doc[@for="MenuBox.RenderContents"]/*' file='Doc/Web/all.xml'/>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			writer.Write("<tr><td>");
			if (DesignMode)
			{
				renderDesign(writer);
			}
			writer.Write("</td></tr>");
		}

		private void renderDesign(HtmlTextWriter output)
		{
			// Works on a copy so the preview's data items are not inserted into the control's own
			// Items; fillItems places them before the declared ones.
			MenuBoxItemCollection designItems = new MenuBoxItemCollection();
			designItems.AddRange(Items);
			fillItems(designItems, true);
			output.Write(@"<table style=""cursor: default;"" border=0 cellpadding=3 cellspacing=0>");
			// Horizontal items all render inside one shared row, while vertical items are written
			// through RenderDesign without a surrounding row.
			if (Horizontal)
			{
				output.Write("<tr>");
				foreach (MenuBoxItem item in designItems)
				{
					item.RenderHDesign(this, output);
				}
				output.Write("</tr>");
			}
			else
			{
				foreach (MenuBoxItem item in designItems)
				{
					item.RenderDesign(this, output);
				}
			}
			output.Write("</table>");
		}
	}
}
