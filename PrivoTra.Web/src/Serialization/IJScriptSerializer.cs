using System.Text;
using System.Web;
using System.Reflection.Emit;
using System.Web.UI;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// A delegate pointing to a method to set a value of a property or a field of an object.
	/// </summary>
	/// <typeparam name="TInst">A type of object to set value of its property or field.</typeparam>
	/// <typeparam name="TValue">A type of value of a property or a field to set.</typeparam>
	/// <param name="instance">An instance of an object to set value of its property or field.</param>
	/// <param name="value">A value of a property or a field to set.</param>
	public delegate void SetValueSerializerHandler<TInst, TValue>(TInst instance, TValue value);
	/// <summary>
	/// A delegate pointing to a method to get a value of a property or a field of an object.
	/// </summary>
	/// <typeparam name="TInst">A type of object to get value of its property or field.</typeparam>
	/// <typeparam name="TValue">A type of value of a property or a field to get.</typeparam>
	/// <param name="instance">An instance of an object to set value of its property or field.</param>
	/// <returns>A value of a property or a field.</returns>
	public delegate TValue GetValueSerializerHandler<TInst, TValue>(TInst instance);

	/// <summary>
	/// Represents a type that can serialze and deserialze values to and from JavaScript.
	/// </summary>
	public interface IJScriptSerializer
	{
		/// <summary>
		/// Serializes a value to JavaScript string expression.
		/// </summary>
		/// <param name="writer">An instance of <see cref="IJScriptSerializerWriter" /> representing an environment in which the work is held and an output stream.</param>
		/// <param name="value">A value to be serialized.</param>
		void SerializeToScript(IJScriptSerializerWriter writer, object value);
		/// <summary>
		/// Creates a string in JavaScript that creates proper code to deserialize an object from a serialized string.
		/// </summary>
		/// <param name="script">An instance of <see cref="System.Text.StringBuilder" /> to write script to.</param>
		/// <returns>A string representing an acondition expression to deserialize an object.</returns>
		string CreateDeserializeScript(StringBuilder script);
		/// <summary>
		/// Creates a string in JavaScript that creates proper code to serialize an object.
		/// </summary>
		/// <param name="script">An instance of <see cref="System.Text.StringBuilder" /> to write script to.</param>
		/// <param name="expression">A JavaScript expression of an object to be serialized.</param>
		/// <returns>A JavaScript code creating a serialized object.</returns>
		string CreateSerializeScript(StringBuilder script, string expression);
		/// <summary>
		/// Deserializes a value from a serialized string.
		/// </summary>
		/// <param name="reader">An instance of <see cref="IJScriptSerializerReader" /> representing an environment in which the work is held and an input stream.</param>
		/// <returns>A deserialized value.</returns>
		object DeserializeFromTable(IJScriptSerializerReader reader);
	}
}
