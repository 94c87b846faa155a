using System.Web.UI;

namespace PrivoTra.Web
{
	/// <summary>
	/// Defines a set of most popular web browsers.
	/// </summary>
	public enum UserAgent
	{
		/// <summary>
		/// Microsoft Internet Explorer and other browsers based on the Trident engine.
		/// </summary>
		MSIE,
		/// <summary>
		/// Mozilla Firefox and other browsers based on the Gecko engine.
		/// </summary>
		FireFox,
		/// <summary>
		/// Netscape browser and other browsers based on the Nscape engine.
		/// </summary>
		Netscape,
		/// <summary>
		/// Opera and other browsers based on the Presto engine.
		/// </summary>
		Opera,
		/// <summary>
		/// Safari and other browsers based on the WebKit engine.
		/// </summary>
		Safari,
		/// <summary>
		/// Google Chrome and other browsers based on the WebKit engine.
		/// </summary>
		Chrome,
		/// <summary>
		/// Any other browsers not declared above.
		/// </summary>
		Other,
	}
}
