using System.Web;
using System.Reflection.Emit;
using System.Web.UI;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// Represents an environment in which the work is held and an output stream.
	/// </summary>
	public interface IJScriptSerializerWriter
	{
		/// <summary>
		/// Writes a current value to a serialized stream.
		/// </summary>
		/// <param name="value">A finally serialized value to be written in output serialized stream.</param>
		/// <returns>The number of string elements added to serialized string.</returns>
		int Write(string value);
		/// <summary>
		/// Inserts a current value into an output serialized stream at a given position.
		/// </summary>
		/// <param name="index">A position to insert value at.</param>
		/// <param name="value">A finally serialized value to be inserted into output serialized stream.</param>
		void Insert(int index, string value);
		/// <summary>
		/// Maps an object to an index of an object's position in a serialized stream. Creates one when it is not exist.
		/// </summary>
		/// <param name="value">An object to map its index.</param>
		/// <returns>A newly created object's index.</returns>
		int MapObject(object value);
		/// <summary>
		/// Gets or sets an object currently serialized and represented in a stream.
		/// </summary>
		object CurrentValue { get; set; }
		/// <summary>
		/// Describes whether objects stored in a serialized stream will be deserialized or serialized only.
		/// </summary>
		bool WillDeserialize { get; }
		/// <summary>
		/// Gets a control that owns an object being serialized or deserialized.
		/// </summary>
		Control Control { get; }
	}
}
