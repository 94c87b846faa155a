/*
 * Puts the assembly version, with dots removed, into the serialized table and checks it on the way
 * back. The generated client script shows an alert, and the server throws
 * InvalidOperationException with a message naming the assembly, when the values differ.
 */
using System;

namespace PrivoTra.Web.Serialization
{
	class VersionInfoSerializer : IJScriptSerializer
	{
		private readonly string version;
		private readonly string name;
		public VersionInfoSerializer(System.Reflection.Assembly ass)
		{
			string[] commaSeparated = ass.FullName.Split(',');
			string v = commaSeparated[1];
			v = v.Substring(v.IndexOf("Version=", StringComparison.Ordinal) + 8);
			version = v.Replace(".", "");
			name = commaSeparated[0];
		}
		public void SerializeToScript(IJScriptSerializerWriter writer, object value)
		{
			writer.Write(version);
		}
		private string ErrorInfo
		{
			get
			{
				return string.Format(System.Globalization.CultureInfo.CurrentCulture,
					Properties.Resources.ExInvalidScriptVersion, name);
			}
		}
		public string CreateDeserializeScript(System.Text.StringBuilder script)
		{
			script.AppendLine("if(" + version + "!=t[idx[0]++])alert(ss+" + JScriptTools.QuoteString(ErrorInfo) + ");");
			return null;
		}
		public object DeserializeFromTable(IJScriptSerializerReader reader)
		{
			if (reader.Read() != version)
				throw new InvalidOperationException(ErrorInfo);
			return null;
		}

		public string CreateSerializeScript(System.Text.StringBuilder script, string expr)
		{
			// Returns a fixed literal holding the version, ignoring expr.
			return "\"" + version + "`\"";
		}
	}
}
