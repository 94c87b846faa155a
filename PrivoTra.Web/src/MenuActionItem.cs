/*
 * Describes one clickable entry of a context menu: its text, its second-column text, its icon,
 * whether it is enabled, a nested submenu and one action, and writes its design-time HTML. The
 * four action properties share one pair of fields, and a private action kind decides which
 * property those fields belong to. Setting one action therefore replaces another. The order in
 * which NavigateUrl and Target, or CommandName and CommandArgument, are set also matters.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.WebControls;
using PrivoTra.Web.Serialization;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Globalization;

namespace PrivoTra.Web {
	/// <summary>
	/// Represents an atomic action of a menu.
	/// </summary>
	[
	ParseChildren(true),
	JScriptSerializable,
	DefaultProperty("Text"),
	]
	public class MenuActionItem : MenuBoxItem
	{
		// implementing public properties
		#region public string Text {get/set}
		[
		Localizable(true),
		DefaultValue(""),
		Category("Appearance"),
		Description("A text representing an action in a menu."),
		JScriptSerializable,
		JSDoc,
		]
		public string Text
		{
			get { return text; }
			set
			{
				// Null becomes an empty string, so Text never returns null and RenderDesign can
				// write it directly.
				if (value == null)
					value = "";
				text = value;
			}
		}
		private string text = "";
		#endregion
		#region public string Key {get/set}
		[
		Localizable(true),
		DefaultValue(null),
		Category("Appearance"),
		Description("Text in a second column of a menu, describing an action."),
		JScriptSerializable,
		JSDoc,
		]
		public string Key
		{
			get { return key; }
			set
			{
				// Empty is stored as null, so RenderDesign's single null test covers both cases.
				if (String.IsNullOrEmpty(value))
					value = null;
				key = value;
			}
		}
		private string key;
		#endregion
		#region public bool Enabled {get/set}
		[
		DefaultValue(true),
		Category("Behavior"),
		Description("Determines whether a menu item is active."),
		JSDoc,
		JScriptSerializable,
		]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		private bool enabled = true;
		#endregion
		#region public string ImageUrl {get/set}
		[
		Localizable(true),
		DefaultValue(null),
		Category("Appearance"),
		Description("Sets a picture displayed on the left of a menu item."),
		UrlProperty,
		Editor(typeof(UrlEditor), typeof(UITypeEditor)),
		JScriptUrlSerializable,
		JSDoc,
		]
		public string ImageUrl
		{
			get { return imageUrl; }
			set
			{
				// As with Key, empty is stored as null, which RenderDesign tests before it adds a
				// background image.
				if (String.IsNullOrEmpty(value))
					value = null;
				imageUrl = value;
			}
		}
		private string imageUrl;
		#endregion
		#region public MenuBoxItemCollection SubItems {get/se}
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("Data"),
		JScriptSerializable(InnerValues = true),
		JScriptTypeItem(typeof(MenuActionItem)),
		JScriptTypeItem(typeof(MenuSeparatorItem)),
		Description("Represents a collection of menu objects constituting a submenu displayed after this function is called."),
		JSDoc,
		]
		public MenuBoxItemCollection SubItems
		{
			get { return subItems; }
		}
		/// <summary>
		/// Created once in the constructor and never replaced, because there is no setter; callers
		/// add items to this instance.
		/// </summary>
		private readonly MenuBoxItemCollection subItems;
		#endregion


		public MenuActionItem()
		{
			subItems = new MenuBoxItemCollection();
		}

		#region Action types handlers
		/// <summary>
		/// Selects which of the four action properties arg1 and arg2 belong to. Only the property
		/// that matches this kind returns them; the others return null.
		/// </summary>
		private ActionType actionType;
		/// <summary>
		/// arg1 holds the script, URL or command name; arg2 holds Target or CommandArgument.
		/// </summary>
		private string arg1, arg2;
		private enum ActionType
		{
			None,
			Client,
			Command,
			Url,
		}
		[
		Category("Behavior"),
		Localizable(true),
		DefaultValue(null),
		Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)),
		Description("Determines a JavaScript code executed by a client browser after selecting a menu item."),
		JScriptCodeSerializable,
		JSDoc,
		]
		public string OnClientAction
		{
			get { return actionType == ActionType.Client ? arg1 : null; }
			set
			{
				// An empty value clears the action kind but keeps arg1 and arg2, so every action
				// getter then returns null.
				if (String.IsNullOrEmpty(value))
				{
					actionType = ActionType.None;
				}
				else
				{
					actionType = ActionType.Client;
					arg1 = value;
				}
			}
		}
		[
		Category("Behavior"),
		DefaultValue(null),
		Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(UITypeEditor)),
		Description("A path to a page to be opened in a browser after an action is executed."),
		JScriptUrlSerializable,
		JSDoc,
		]
		public string NavigateUrl
		{
			get { return actionType == ActionType.Url ? arg1 : null; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					actionType = ActionType.None;
				}
				else
				{
					actionType = ActionType.Url;
					arg1 = value;
				}
			}
		}
		[
		Category("Behavior"),
		DefaultValue(null),
		TypeConverter(typeof(TargetConverter)),
		Description("A frame in a browser, a selected page is to be opened in."),
		JScriptSerializable,
		JSDoc,
		]
		public string Target
		{
			get { return actionType == ActionType.Url ? arg2 : null; }
			set
			{
				// Empty becomes an empty string, so setting Target always switches to the URL
				// kind. NavigateUrl="a.aspx" followed by Target="_blank" keeps the URL. Setting
				// Target first sets arg1 to null, and a later NavigateUrl fills it in.
				if (String.IsNullOrEmpty(value))
					value = "";
				// The script or command name of another action is no URL.
				if (actionType != ActionType.Url) arg1 = null;
				actionType = ActionType.Url;
				arg2 = value;
			}
		}
		[
		Category("Behavior"),
		DefaultValue(null),
		Description("Name of a command passed as a parameter to a server event raised after a menu function is called."),
		JScriptSerializable,
		JSDoc,
		]
		public string CommandName
		{
			get { return actionType == ActionType.Command ? arg1 : null; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					actionType = ActionType.None;
				}
				else
				{
					actionType = ActionType.Command;
					arg1 = value;
				}
			}
		}
		[
		Category("Behavior"),
		DefaultValue(null),
		Description("Extra parameters of a command passed as a parameter to a server event raised after a menu function is called."),
		JScriptSerializable,
		JSDoc,
		]
		public string CommandArgument
		{
			get { return actionType == ActionType.Command ? arg2 : null; }
			set
			{
				if (String.IsNullOrEmpty(value))
					value = "";
				// As in Target, arg1 from a previous non-command action is cleared so it is not
				// read as the command name; CommandName may be set before or after this.
				if (actionType != ActionType.Command) arg1 = null;
				actionType = ActionType.Command;
				arg2 = value;
			}
		}
		#endregion

		#region Design
		/// <summary>
		/// Writes one four-cell table row: a 20-pixel icon cell with ImageUrl as its background,
		/// the text, the Key column, and an image cell when SubItems is not empty.
		/// </summary>
		internal override void RenderDesign(ContextMenuBox menuBox, HtmlTextWriter output)
		{
			output.Write("<tr><td");
			if (ImageUrl != null)
			{
				output.Write(" style=\"background-image: url(");
				// ResolveUrl on the owning menu box turns the stored URL into one the browser can
				// load.
				output.Write(menuBox.ResolveUrl(ImageUrl));
				output.Write("); background-repeat: no-repeat; background-position: 2px center;\"");
			}
			output.Write("><div style=\"width:20px;\"></div></td><td><nobr>");
			output.Write(Text);
			output.Write("</nobr></td><td>");
			if (Key != null)
				output.Write(Key);
			output.Write("&nbsp;</td><td>");
			if (SubItems.Count > 0)
			{
				output.Write("<img src=");
				// Builds the image path from HttpHandler with a 4 by 7 size and black given as a
				// culture-invariant ARGB integer, matching the width and height written in the
				// style next.
				output.Write(HttpHandler.GetImagePath("arr", "rt", "4", "7", Color.Black.ToArgb().ToString(CultureInfo.InvariantCulture)));
				output.Write(" style='width:4px;height:7px'>");
			}
			else
				output.Write("&nbsp;");
			output.Write("</td></tr>");
		}

		/// <summary>
		/// Writes a single cell holding the text padded with non-breaking spaces, without the icon,
		/// key or image cells that RenderDesign writes.
		/// </summary>
		internal override void RenderHDesign(ContextMenuBox menuBox, HtmlTextWriter output)
		{
			output.Write("<td><nobr>&nbsp;" + Text + "&nbsp;</nobr></td>");
		}
		#endregion
	}
}
