/*
 * Marks a string property written as a URL resolved against the control, and as 0 when null. When
 * the value will be read back and resolution changed it, the original follows "|@" so client
 * script can recover it before passing it to go.SerializeStr.
 */
using System;
using System.Text;
using System.Web.UI;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// 相対 URL を、解決した上で
	/// クライアント JavaScript の文字列リテラルに変換することを示します。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class JScriptUrlSerializableAttribute : JScriptSerializableAttribute,
		IJScriptSerializer
	{
		void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer, object value)
		{
			string s = (string)value;
			if (s == null)
			{
				writer.Write("0");
				return;
			}
			string resolved = writer.Control.ResolveUrl(s);
			// In application "/app", "~/img/a.png" is written as "/app/img/a.png|@~/img/a.png".
			if (writer.WillDeserialize && resolved != s)
				resolved = resolved + "|@" + s;
			writer.Write(JScriptTools.QuoteString(resolved));
		}
		string IJScriptSerializer.CreateDeserializeScript(StringBuilder script)
		{
			return "go.DeserStr(t,idx[0]++)";
		}
		object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader)
		{
			string s = reader.Read();
			if (s == "!(NU#LL$%")
				return null;
			return s.Replace("~2", "<").Replace("~1", "`").Replace("~0", "~");
		}
		string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr)
		{
			script.Append("var urls=");
			script.Append(expr);
			script.AppendLine(";");
			script.AppendLine("if(urls!=null){");
			script.AppendLine("var urli=urls.indexOf(\"|@\");");
			// Keeps the text after the first "|@", which is the unresolved URL.
			script.AppendLine("urls=urli>=0 ? urls.substr(urli+2) : urls;");
			script.AppendLine("}");
			return "go.SerializeStr(urls)";
		}
	}
}
