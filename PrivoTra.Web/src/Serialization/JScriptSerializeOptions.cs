using System;
using System.Web.UI;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// Defines flags specifing serialization rules.
	/// </summary>
	[Flags]
	public enum JScriptSerializeOptions
	{
		/// <summary>
		/// A value is serialized when auto-serialization process is executed.
		/// </summary>
		Serializable = 0x01,
		/// <summary>
		/// A value is deserialized when auto-serialization process is executed.
		/// </summary>
		Deserializable = 0x02,
		/// <summary>
		/// A value computed on the server: it is sent to the browser and never read back.
		/// </summary>
		ReadOnly = Serializable,
		/// <summary>
		/// A value derived from others: it is sent to the browser and never read back.
		/// </summary>
		Value = Serializable,
	}
}
