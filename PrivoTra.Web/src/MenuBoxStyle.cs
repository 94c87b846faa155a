using System.Web.UI;
using PrivoTra.Web.Serialization;

namespace PrivoTra.Web
{
	/// <summary>
	/// An enumeration that represents available predefined styles of a menu box.
	/// </summary>
	[
	JSDoc,
	JScriptSerializable,
	]
	public enum MenuBoxStyle
	{
		/// <summary>
		/// No style with no decorations.
		/// </summary>
		[JSDoc]
		None,
		/// <summary>
		/// A style that is mostly blue.
		/// </summary>
		[JSDoc]
		Blue,
		/// <summary>
		/// A style that is mostly gray.
		/// </summary>
		[JSDoc]
		Gray,
		/// <summary>
		/// A plain style without a margin image.
		/// </summary>
		[JSDoc]
		Opera
	}
}
