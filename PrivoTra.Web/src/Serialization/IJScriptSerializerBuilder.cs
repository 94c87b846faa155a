using System.Text;
using System.Web;
using System.Reflection.Emit;
using System.Web.UI;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// Represents a type that can serialze a value to JavaScript and generate itself code in this language.
	/// </summary>
	public interface IJScriptSerializerBuilder : IJScriptSerializer
	{
		/// <summary>
		/// Creates a JavaScript code that serialize and deserialize methods.
		/// </summary>
		/// <param name="script">An instance of <see cref="System.Text.StringBuilder" /> to write script to.</param>
		void CreateScripts(StringBuilder script);
	}
}
