using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Security.Cryptography;
using PrivoTra.Web.Serialization;
using System.Web.UI.Design;

namespace PrivoTra.Web {
	/// <summary>
	/// Defines types of postback actions used in events.
	/// </summary>
	[
	JSDoc,
	JScriptSerializable,
	]
	public enum PostbackMode {
		/// <summary>
		/// Postback is performed using callback.
		/// </summary>
		PostbackInAjax,
		/// <summary>
		/// Postback is always performed when event is raised, even if the event is canceled.
		/// </summary>
		Always,
		/// <summary>
		/// A custom postback action determined by an event handler.
		/// </summary>
		Custom
	}
}
