/*
 * Gives the design-time collection editor for menu box items and the separator item type it can
 * create. The editor offers two item types, action items and separators, and builds each one with
 * its parameterless constructor. In the editor list, a separator shows as a dashed line and an
 * action item shows its Text. A separator renders as a table row with an empty narrow cell and a
 * thin grey line across three columns.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using PrivoTra.Core;

namespace PrivoTra.Web {

	#region MenuBoxItemCollection
	[Editor(typeof(MenuBoxItemCollection.Editor), typeof(UITypeEditor))]
	public class MenuBoxItemCollection: ObjectCollection<MenuBoxItem> {

		#region class Editor
		/// <summary>
		/// Linked through the Editor attribute on the collection, so property grids use it to edit
		/// the collection.
		/// </summary>
		private class Editor: System.ComponentModel.Design.CollectionEditor {

			public Editor(Type t) : base(t) { }

			/// <summary>
			/// Any other MenuBoxItem subtype falls through to the "? ? ?" placeholder.
			/// </summary>
			protected override string GetDisplayText(object value) {
				if (value is MenuSeparatorItem) {
					return "----------------------";
				}
				MenuActionItem itm = value as MenuActionItem;
				if (itm != null) {
					return itm.Text;
				}
				return "? ? ?";
			}

			/// <summary>
			/// These two types appear in the editor's Add drop-down.
			/// </summary>
			protected override Type[] CreateNewItemTypes() {
				return new Type[] { typeof(MenuActionItem), typeof(MenuSeparatorItem)};
			}

			protected override object CreateInstance(Type itemType) {
				if (itemType == typeof(MenuActionItem)) {
					return new MenuActionItem();
				}
				if (itemType == typeof(MenuSeparatorItem)) {
					return new MenuSeparatorItem();
				}
				// Any type other than the two listed types is rejected.
				throw new ArgumentUnexpectedValueException("itemType");
			}

			/// <summary>
			/// Action items are the default type the editor creates.
			/// </summary>
			protected override Type CreateCollectionItemType() {
				return typeof(MenuActionItem);
			}
		}
		#endregion
	}
	#endregion

	#region MenuSeparatorItem
	/// <summary>
	/// Item in the menu box that draws a separator line.
	/// </summary>
	[Serialization.JScriptSerializable]
	public class MenuSeparatorItem: MenuBoxItem {
		/// <summary>
		/// Writes design-time markup only: a 20px spacer cell followed by a 1px grey rule spanning
		/// three columns.
		/// </summary>
		internal override void RenderDesign(ContextMenuBox menuBox, HtmlTextWriter output) {
			output.Write("<tr><td><div style=\"width:20px; height:1px; overflow: hidden;\"></div></td>");
			output.Write("<td colspan=3><div style=\"height:1px; overflow: hidden; background-color: lightgrey;\"></div></td></tr>");
		}
	}
	#endregion
}
