/*
 * Sends a RegionInfo's data to the browser and builds the script that rebuilds it there. When the
 * data returns, it unescapes the text into the existing RegionInfo's bag.
 */
using System;
using System.Text;

namespace PrivoTra.Web.Serialization
{
	internal class RegionInfoSerializer : IJScriptSerializer
	{
		void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer, object value)
		{
			RegionInfo region = (RegionInfo)value;
			if (region == null)
				writer.Write("");
			else
			{
				string s = region.ToData(writer.Control);
				if (String.IsNullOrEmpty(s))
					writer.Write("");
				else
				{
					if (!region.bag.SerializeScript)
						s = JScriptTools.QuoteString(s);
					writer.Write(s);
				}
			}
		}

		string IJScriptSerializer.CreateDeserializeScript(StringBuilder script)
		{
			script.AppendLine("var ris=t[idx[0]++];");
			return "typeof(ris)=='undefined'?RegionInfo_Empty:new RegionInfo(ris)";
		}

		object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader)
		{
			string s = reader.Read();
			if (!String.IsNullOrEmpty(s))
				((RegionInfo)reader.CurrentValue).bag.Data = s.Replace("~2", "<").Replace("~1", "`").Replace("~0", "~");
			return null;
		}

		string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr)
		{
			// The browser-side RegionInfo serializes itself through Serial().
			return '(' + expr + ").Serial()";
		}
	}
}
