using System.Web;
using System.Reflection.Emit;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// Represents an environment in which the work is held and an input stream.
	/// </summary>
	public interface IJScriptSerializerReader
	{
		/// <summary>
		/// Reads a next token from a string representing a serialized stream.
		/// </summary>
		/// <returns>A next token from a serialized stream.</returns>
		string Read();
		/// <summary>
		/// Adds an object to a map of objects being serialized or deserialized in a currently deserialized object.
		/// </summary>
		/// <param name="value">An object to add to a map of currently deserialized objcets.</param>
		void AddObject(object value);
		/// <summary>
		/// Gets an object from a map of objects being serialized or deserialized in a currently deserialized object.
		/// </summary>
		/// <param name="index">An index of an object in a serialized stream.</param>
		/// <returns>An object at a given postion.</returns>
		object GetObject(int index);
		/// <summary>
		/// Gets or sets an object currently deserialized and represented in a stream.
		/// </summary>
		object CurrentValue { get; set; }
	}
}
