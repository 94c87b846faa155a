namespace PrivoTra.Web
{
	/// <summary>
	/// Defines possible behaviors of events/style expressions specified in MouseRegionInfo.
	/// </summary>
	public enum MouseEventMode
	{
		/// <summary>
		/// A set style expression is not executed, a set event is not raised.
		/// </summary>
		None,
		/// <summary>
		/// An event is raised in Ajax manner by a callback request. By default no form elements are sent with a request.
		/// </summary>
		Callback,
		/// <summary>
		/// An event is raised using JavaScript __doPostBack function. A whole form is sent with a request.
		/// </summary>
		Postback
	}
}
