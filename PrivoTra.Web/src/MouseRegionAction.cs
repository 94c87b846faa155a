using System.Web.UI;
using PrivoTra.Web.Serialization;
using System.ComponentModel.Design;

namespace PrivoTra.Web {
	/// <summary>
	/// Defines types of mouse event access in MouseRegionEventArgs.
	/// </summary>
	[JSDoc]
	public enum MouseRegionAction {
		/// <summary>
		/// A mouse click event.
		/// </summary>
		[JSDoc]
		Click,
		/// <summary>
		/// A mouse double click event.
		/// </summary>
		[JSDoc]
		DblClick,
		/// <summary>
		/// A show context menu event.
		/// </summary>
		[JSDoc]
		ContextMenu,
		/// <summary>
		/// A mouse down event.
		/// </summary>
		[JSDoc]
		MouseDown,
		/// <summary>
		/// A mouse up event.
		/// </summary>
		[JSDoc]
		MouseUp,
		/// <summary>
		/// A mouse move event.
		/// </summary>
		[JSDoc]
		MouseMove,
		/// <summary>
		/// A mouse over event.
		/// </summary>
		[JSDoc]
		MouseOver,
		/// <summary>
		/// A mouse out event.
		/// </summary>
		[JSDoc]
		MouseOut
	}
}
