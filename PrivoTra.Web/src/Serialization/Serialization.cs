/*
 * Serializers that send a LineInfo or a ButtonInfo to the client as a single quoted string: the
 * line's ToString text or the button's rendered HTML. On the client, each value is read back with
 * go.DeserStr from table t at position idx[0], which is then advanced. Reading values back on the
 * server and generating client-side serialization are unsupported and throw.
 */
using System;
using System.Text;
using System.Web;
using PrivoTra.Core;
using PrivoTra.Web.Properties;

namespace PrivoTra.Web.Serialization {
  internal class LineInfoSerializer: IJScriptSerializer {
    void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer,
      object value) {

      LineInfo lineInfo = (LineInfo)value;
      writer.Write(JScriptTools.QuoteString(lineInfo.ToString()));
    }

    string IJScriptSerializer.CreateDeserializeScript(StringBuilder script) {
      return "go.DeserStr(t,idx[0]++)";
    }

    object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader) {
      throw new NotSupportedException();
    }

    string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr) {
      throw new NotSupportedException();
    }

  }

  internal class ButtonInfoSerializer: IJScriptSerializer {
    void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer,
      object value) {

      ButtonInfo buttonInfo = (ButtonInfo)value;
      // writer.Control supplies the control used to resolve image URLs and the GoControl ObjectID
      // for the script.
      writer.Write(JScriptTools.QuoteString(buttonInfo.Render(writer.Control)));
    }

    string IJScriptSerializer.CreateDeserializeScript(StringBuilder script) {
      return "go.DeserStr(t,idx[0]++)";
    }

    object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader) {
      throw new NotSupportedException();
    }

    string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr) {
      throw new NotSupportedException();
    }

  }
}
