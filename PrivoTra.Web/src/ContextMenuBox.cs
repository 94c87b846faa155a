/*
 * Provides a data-bound context menu server control whose items come from markup and, when the
 * control is serialized, from a hierarchical data source such as a site map. Settings, items and
 * events reach a client script object through the JScript serialization attributes. On the server,
 * the render output here is only a hidden margin image emitted once per page and, in the designer,
 * a placeholder box; subclasses switch on full table rendering through AllowRender.
 * SerializingControl calls fillItems, which walks the data source's root view recursively through
 * fillLevel and inserts MenuActionItem objects into Items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using PrivoTra.Web.Serialization;

namespace PrivoTra.Web
{
	/// <include path='docs/doc[@for="ContextMenuBox"]/*' file='Doc/Web/all.xml'/>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[ToolboxData("<{0}:ContextMenuBox runat=server Font-Names=\"Tahoma\" Font-Size=\"8pt\"></{0}:ContextMenuBox>")]
	[Designer(typeof(ContextMenuBox.MyDesigner))]
	[ContextMenuBox.MyContextMenuSerializable]
	[DefaultEvent("Command")]
	[DefaultProperty("Items")]
	[ParseChildren(true)]
	public class ContextMenuBox : GoHierarchicalDataBoundControl
	{
		/// <summary>
		/// Created once in the constructor and never replaced, so markup-declared and data-bound
		/// items end up in this same collection.
		/// </summary>
		private readonly MenuBoxItemCollection items;

		private bool horizontal;
		private string linkedControlID;
		/// <summary>
		/// The initializer sets Blue directly without going through the MenuStyle setter, so
		/// BackColor changes only when MenuStyle is assigned.
		/// </summary>
		private MenuBoxStyle menuStyle = MenuBoxStyle.Blue;
		private bool appearable = true;
		
		private ClientEventInfo menuActivate;
        private EventInfo<ActionEventArgs> command;
		
		/// <include path='docs/doc[@for="ContextMenuBox.ContextMenuBox"]/*' file='Doc/Web/all.xml'/>
		public ContextMenuBox()
			: this("ContextMenuBox")
		{
		}

		/// <summary>
		/// Subclasses pass their own client object type name (MenuBox passes "MenuBox"); every
		/// instance renders with a table tag.
		/// </summary>
		internal ContextMenuBox(string clientObjectType)
			: base(HtmlTextWriterTag.Table, clientObjectType)
		{
			items = new MenuBoxItemCollection();
		}

		/// <include path='docs/doc[@for="ContextMenuBox.Items"]/*' file='Doc/Web/all.xml'/>
		[Category("Data")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable, InnerValues=true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A list of items a menu consists of.")]
		[JScriptTypeItem(typeof(MenuActionItem))]
		[JScriptTypeItem(typeof(MenuSeparatorItem))]
		[JSDoc]
		public MenuBoxItemCollection Items
		{
			get { return items; }
		}

		/// <include path='docs/doc[@for="ContextMenuBox.Horizontal"]/*' file='Doc/Web/all.xml'/>
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[DefaultValue(false)]
		[Browsable(false)]
		[JSDoc(GetOnly=true)]
		public bool Horizontal
		{
			get { return horizontal; }
			set { horizontal = value; }
		}

		/// <include path='docs/doc[@for="ContextMenuBox.LinkedControlID"]/*' file='Doc/Web/all.xml'/>
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Category("Behavior")]
		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty(typeof(Control))]
		[DefaultValue((string)null)]
		[Description("A server control, a context menu is attached to.")]
		public string LinkedControlID
		{
			get { return linkedControlID; }
			set
			{
				// Empty strings are stored as null, so JScriptSerializeLinkedControlID and Render
				// only need to test for null.
				if (string.IsNullOrEmpty(value))
					value = null;
				linkedControlID = value;
			}
		}

		/// <include path='docs/doc[@for="ContextMenuBox.JScriptSerializeLinkedControlID"]/*' file='Doc/Web/all.xml'/>
		public string JScriptSerializeLinkedControlID()
		{
			// Yields a script literal: the quoted client ID of the linked control, or the bare
			// word null when no ID is set or the menu's naming container has no control with that ID.
			if (LinkedControlID != null)
			{
				// The server ID is resolved within the menu's own naming container and then
				// replaced by the linked control's rendered client ID.
				Control child = NamingContainer.FindControl(LinkedControlID);
				if (child != null)
				{
					return '"' + child.ClientID + '"';
				}
			}
			return "null";
		}

		/// <include path='docs/doc[@for="ContextMenuBox.MenuStyle"]/*' file='Doc/Web/all.xml'/>
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Category("Appearance")]
		[DefaultValue(MenuBoxStyle.Blue)]
		[Description("Determines colors of a menu.")]
		[JSDoc(GetOnly=true)]
		public MenuBoxStyle MenuStyle
		{
			get { return menuStyle; }
			set
			{
				menuStyle = value;
				// Blue gives the light blue RGB 172,200,246, which is the same #ACC8F6 that
				// MenuBox's toolbox markup sets; every other style, including Opera, gives
				// Gainsboro.
				if (value == MenuBoxStyle.Blue)
					BackColor = Color.FromArgb(172, 200, 246);
				else
					BackColor = Color.Gainsboro;
			}
		}

		/// <include path='docs/doc[@for="ContextMenuBox.Appearable"]/*' file='Doc/Web/all.xml'/>
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[Category("Appearance")]
		[DefaultValue(true)]
		[JSDoc(GetOnly=true)]
		[Description("Determines whether a menu is displayed smoothly.")]
		public bool Appearable
		{
			get { return appearable; }
			set { appearable = value; }
		}

		/// <include path='docs/doc[@for="ContextMenuBox.CachingInitializationKey"]/*' file='Doc/Web/all.xml'/>
		[Category("Behavior")]
		[DefaultValue((string)null)]
		[Description("Denotes a string identifying a client object initializing cache.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new string CachingInitializationKey
		{
			// Redeclared only to make the inherited value browsable and persisted in the designer;
			// reads and writes go straight to the base property.
			get { return base.CachingInitializationKey; }
			set { base.CachingInitializationKey = value; }
		}

		#region EventMenuActivate
		[Browsable(false)]
		[Obsolete("You should use EventMenuActivate.ClientScript.")]
		public string OnClientMenuActivate
		{
			get { return this.EventMenuActivate.ClientScript; }
			set { this.EventMenuActivate.ClientScript = value; }
		}

		/// <include path='docs/doc[@for="ContextMenuBox.ShouldSerializeOnClientMenuActivate"]/*' file='Doc/Web/all.xml'/>
		public bool ShouldSerializeOnClientMenuActivate()
		{
			// Returning false keeps the designer from writing this obsolete alias into markup; the
			// value is persisted through EventMenuActivate instead.
			return false;
		}

		/// <include path='docs/doc[@for="ContextMenuBox.MenuActivate"]/*' file='Doc/Web/all.xml'/>
		[JSDoc(ScriptOnly=true)]
		public event EventHandler<CancelEventArgs> MenuActivate { add { } remove { } }

		/// <include path='docs/doc[@for="ContextMenuBox.EventMenuActivate"]/*' file='Doc/Web/all.xml'/>
		[Category("Events")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A JavaScript event executed by a browser before displaying menu on a screen.")]
		public ClientEventInfo EventMenuActivate { get { return GetEvent(ref menuActivate); } }
		#endregion

		#region EventCommand
		/// <include path='docs/doc[@for="ContextMenuBox.Command"]/*' file='Doc/Web/all.xml'/>
		[Category("Action")]
		[JSDoc]
		[Description("An event invoked if a function calling a given server event is selected from a menu.")]
		public event EventHandler<ActionEventArgs> Command
        {
            // Handlers are kept on EventCommand's Action rather than in a field of this class, and
            // they run when that object's Invoke is called.
            add { EventCommand.Action += value; }
            remove { EventCommand.Action -= value; }
        }

		/// <include path='docs/doc[@for="ContextMenuBox.EventCommand"]/*' file='Doc/Web/all.xml'/>
		[Category("Events")]
		[JScriptSerializable(JScriptSerializeOptions.Serializable)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Settings controlling a Command event.")]
		public EventInfo<ActionEventArgs> EventCommand { get { return GetEvent(ref command, null); } }
		#endregion

		/// <summary>
		/// False here, so Render writes no menu markup at run time; MenuBox returns true so that
		/// the base table rendering is used.
		/// </summary>
		internal virtual bool AllowRender
		{
			get { return false; }
		}

		/// <include path='docs/doc[@for="ContextMenuBox.Render"]/*' file='Doc/Web/all.xml'/>
		protected override void Render(HtmlTextWriter writer)
		{
			if (MenuStyle != MenuBoxStyle.Opera)
			{
				// There is one key per style; for example, Blue gives the key go_menu24box_Blue
				// and the resource PrivoTra.Web.Properties.MarginBlue.gif.
				string marginID = "go_menu24box_" + MenuStyle;
				if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ContextMenuBox), marginID))
				{
					// An empty script block is registered only as a per-page flag. When several
					// menus share a style, only the first one writes the hidden image, and that
					// image's id equals the key.
					Page.ClientScript.RegisterClientScriptBlock(typeof(ContextMenuBox), marginID, "", false);
					writer.AddAttribute("id", marginID);
					writer.AddAttribute("style", "display:none;height:0;width:0");
					writer.AddAttribute("src", Page.ClientScript.GetWebResourceUrl(typeof(ContextMenuBox), "PrivoTra.Web.Properties.Margin" + MenuStyle + ".gif"));
					writer.RenderBeginTag(HtmlTextWriterTag.Img);
					writer.RenderEndTag();
				}
			}

			if (AllowRender)
			{
				base.Render(writer);
				return;
			}
			// Without AllowRender, nothing more is written outside design mode. In the designer, a
			// bordered box shows the ID and, if one is set, the linked control ID in brackets,
			// e.g. ContextMenu: menu1 [grid1].
			if (DesignMode)
			{
				writer.Write(@"<table style=""font-family:Tahoma; font-size:8pt; border: silver 1px solid""><tr><td>ContextMenu: ");
				writer.Write(ID);
				if (LinkedControlID != null)
				{
					writer.Write(" [" + LinkedControlID + ']');
				}
				writer.Write(@"</td></tr></table>");
			}
		}

		/// <include path='docs/doc[@for="ContextMenuBox.SerializingControl"]/*' file='Doc/Web/all.xml'/>
		protected override void SerializingControl()
		{
			// Items are added after the base serialization step, with every level of the hierarchy
			// (oneLevel false).
			base.SerializingControl();
			fillItems(items, false);
		}

		/// <summary>
		/// Adds data-source items to coll, reading only the top level when oneLevel is true. It
		/// does nothing when no hierarchical data source is set or when the root view selects null.
		/// </summary>
		internal void fillItems(MenuBoxItemCollection coll, bool oneLevel)
		{
			IHierarchicalDataSource ds = GetDataSource();
			if (ds == null)
			{
				return;
			}
			// A null view path asks for the root of the hierarchy.
			HierarchicalDataSourceView view = ds.GetHierarchicalView(null);
			IHierarchicalEnumerable en = view.Select();
			if (en != null)
			{
				fillLevel(coll, en, oneLevel);
			}
		}

		private void fillLevel(MenuBoxItemCollection coll, IHierarchicalEnumerable en, bool oneLevel)
		{
			if (en == null)
			{
				return;
			}

			// index counts only inserted items, so data items go to the front of coll in data
			// order, ahead of any items already there. For example, declared [A, B] plus data X, Y
			// gives [X, Y, A, B].
			int index = 0;
			foreach (object obj in en)
			{
				// Objects without hierarchy data are skipped and do not advance index.
				IHierarchyData data = en.GetHierarchyData(obj);
				if (data != null)
				{
					// title and url are looked up by name through DataBinder and cast to string.
					string text = (string)DataBinder.GetPropertyValue(data, "title");
					string url = (string)DataBinder.GetPropertyValue(data, "url");
					string image = null;
					SiteMapNode node = data as SiteMapNode;
					if (node != null)
					{
						// Images come only from a site map node's custom img attribute; other
						// hierarchy data give no image.
						image = node["img"];
					}
					MenuActionItem item = new MenuActionItem();
					item.Text = text;
					// An empty URL or image leaves the new item's own defaults untouched.
					if (!string.IsNullOrEmpty(url))
						item.NavigateUrl = url;
					if (!string.IsNullOrEmpty(image))
						item.ImageUrl = image;
					coll.Insert(index++, item);
					if (data.HasChildren && !oneLevel)
					{
						// Children go into the new item's SubItems, and that collection again
						// starts at index 0.
						fillLevel(item.SubItems, data.GetChildren(), false);
					}
				}
			}
		}

		/// <summary>
		/// This designer registers the HTTP handler configuration for the hosting web application
		/// when it is initialized, and it binds the control only against design-time data.
		/// </summary>
		internal class MyDesigner : HierarchicalDataBoundControlDesigner
		{
			public override void Initialize(IComponent component)
			{
				base.Initialize(component);
				IWebApplication webApp = (IWebApplication)GetService(typeof (IWebApplication));
				HttpHandler.AddHttpHandlerConfig(webApp);
			}

			// ignore actual datasource to bind on it due for databind infinite loop
			protected override void DataBind(BaseDataBoundControl dataBoundControl)
			{
				IHierarchicalEnumerable ds = GetDesignTimeDataSource();
				// The current DataSource and DataSourceID are saved and then restored in the
				// finally block, so a designer bind leaves the persisted properties unchanged even
				// if DataBind throws.
				string oldDataSourceID = dataBoundControl.DataSourceID;
				Object oldDataSource = dataBoundControl.DataSource;
				GoHierarchicalDataBoundControl control = (GoHierarchicalDataBoundControl)dataBoundControl;
				control.DataSource = ds;
				// DataSourceID is cleared so that the control binds to the assigned design-time
				// enumerable and not to the named source.
				control.DataSourceID = string.Empty;
				try
				{
					// With no design-time data nothing is bound, but the saved properties are
					// still restored.
					if (ds != null)
					{
						control.DataBind();
					}
				}
				finally
				{
					control.DataSource = oldDataSource;
					control.DataSourceID = oldDataSourceID;
				}
			}
		}

		/// <summary>
		/// Adds Font and BackColor, read from the control through delegates, to the members that
		/// the JScript serializer writes for ContextMenuBox.
		/// </summary>
		internal sealed class MyContextMenuSerializableAttribute : JScriptSerializableAttribute
		{
			protected internal override void Initialize(JScriptSerializer serializer)
			{
				serializer.Add<ContextMenuBox, FontInfo>("Font",
					Serializable,
					delegate(ContextMenuBox instance) { return instance.Font; });
				serializer.Add<ContextMenuBox, Color>("BackColor",
					Serializable,
					delegate(ContextMenuBox instance) { return instance.BackColor; });
			}
		}
	}
}
