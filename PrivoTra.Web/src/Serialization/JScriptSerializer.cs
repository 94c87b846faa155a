/*
 * Converts server objects into the JavaScript call `Load([v1,v2,...]);`, generates the client-side
 * `Load`/`Serialize` prototype code that reads that array, and reads back the backtick-terminated
 * values the generated client code writes. A static registry maps each `Type` to an
 * `IJScriptSerializer`. `FromAssembly` registers every exported type with the serializable
 * attribute first, then analyses each one into two ordered queues. One queue holds the elements
 * the server writes and the client `Load` reads; the other holds the elements the client
 * `Serialize` writes and the server reads. Each element supplies four matching operations: server
 * write, client read script, server read and client write script. Both sides must walk a queue in
 * the same order, so that order is the table layout. A writer or reader carries `CurrentValue`
 * (the object whose members are being processed) and an object map for back-references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using PrivoTra.Core;
using PrivoTra.Web.Properties;

namespace PrivoTra.Web.Serialization {
  public class JScriptSerializer : IJScriptSerializerBuilder, IJScriptSerializer {
    /// <summary>
    /// These are values of the attribute's `Emit` setting, read by `CreateScripts`. "g" yields only
    /// a `get_` accessor and "s" yields a getter and a setter. Any other non-null string yields
    /// both, and the setter runs that string as an extra statement after assigning. Null yields no
    /// accessors.
    /// </summary>
    public const string EmitGet = "g";
    public const string EmitSetGet = "s";

    /// <summary>
    /// `DeclaredOnly` keeps inherited members out of a type's own queues, because they reach the
    /// table through the `BaseTypeSerializer` of the nearest serializable base instead.
    /// </summary>
    private const BindingFlags defaultFlags = BindingFlags.DeclaredOnly |
      BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// The registry is keyed by exact `Type`, so a derived type never matches a base type's entry.
    /// This dictionary also serves as the lock for both static dictionaries.
    /// </summary>
    private static readonly Dictionary<Type, IJScriptSerializer> serializers = new Dictionary<Type, IJScriptSerializer>();
    /// <summary>
    /// Presence of an assembly here means it has been scanned. The queue holds the builders
    /// registered from it, in the order `GetExportedTypes` returned them.
    /// </summary>
    private static readonly Dictionary<Assembly, Queue<IJScriptSerializerBuilder>> loadedAssemblies = new Dictionary<Assembly, Queue<IJScriptSerializerBuilder>>();

    /// <summary>
    /// Built-in serializers for exact types. The `object` entry handles members declared as
    /// `object` and copes with int, decimal, bool and string values at run time.
    /// </summary>
    static JScriptSerializer() {
      serializers[typeof(int)] = new SimpleSerializer.Int32();
      serializers[typeof(decimal)] = new SimpleSerializer.Decimal();
      serializers[typeof(bool)] = new BooleanSerializer();
      serializers[typeof(string)] = new StringSerializer();
      serializers[typeof(string[])] = new StringTableSerializer();
      serializers[typeof(DateTime)] = new DateTimeSerializer();
      serializers[typeof(TimeSpan)] = new TimeSpanSerializer();
      serializers[typeof(object)] = new ObjectSerializer();
      serializers[typeof(Color)] = new ColorSerializer();
      serializers[typeof(FontInfo)] = new FontInfoSerializer();
      serializers[typeof(Unit)] = new UnitSerializer();
      serializers[typeof(ButtonInfo)] = new ButtonInfoSerializer();
      serializers[typeof(LineInfo)] = new LineInfoSerializer();
      serializers[typeof(RegionInfo)] = new RegionInfoSerializer();
    }

    /// <summary>
    /// The lookup runs under the lock, through TryFromType, after FromAssembly has registered the
    /// type's assembly. A type without the serializable attribute and no built-in serializer throws.
    /// </summary>
    public static IJScriptSerializer FromType(Type type) {
      // The assembly scan comes first so that a type from an assembly not seen yet gets registered
      // and analysed before the lookup. The returned list is not needed here.
      FromAssembly(type.Assembly);
      IJScriptSerializer ser = TryFromType(type);
      if (ser != null) return ser;
      // Reached for a type that has neither the attribute nor a built-in entry, including any
      // element type used by a field or property being analysed.
      throw new InvalidOperationException(string.Format(
        CultureInfo.CurrentCulture,
        Resources.ExNonSerizalizedType, type
        ));
    }

    /// <summary>
    /// Registers and analyses an assembly's attribute-marked types once and caches the result;
    /// later calls return the cached queue unchanged.
    /// </summary>
    public static IEnumerable<IJScriptSerializerBuilder> FromAssembly(Assembly ass) {
      // Monitor locks are re-entrant. The analysis below calls `FromType` and `FromAssembly` again
      // on the same thread, and those calls re-enter this lock instead of blocking.
      lock (serializers) {
        Queue<IJScriptSerializerBuilder> list;
        if (loadedAssemblies.TryGetValue(ass, out list))
          return list;

        list = new Queue<IJScriptSerializerBuilder>();
        // Only public types are scanned, so a non-public type with the attribute is never
        // registered by this path.
        foreach (var type in ass.GetExportedTypes()) {
          var attr = JScriptSerializableAttribute.Get(type);
          if (attr != null) {
            // An attribute that itself implements the builder interface serves as the serializer
            // for its type; otherwise enums get `EnumSerializer` and other types a reflected
            // `JScriptSerializer`.
            var ser = attr as IJScriptSerializerBuilder;
            if (ser == null) {
              if (type.IsEnum) {
                ser = new EnumSerializer(type);
              } else {
                ser = new JScriptSerializer(type, attr);
              }
            }
            // Every type is registered before any is analysed, so types of the same assembly that
            // refer to each other resolve by plain lookup during analysis.
            serializers[type] = ser;
            list.Enqueue(ser);
          }
        }
        // The cache entry is stored before analysis so that a recursive `FromAssembly` on the same
        // assembly returns this queue instead of scanning again.
        loadedAssemblies[ass] = list;

        // Only reflected `JScriptSerializer` instances need analysis; enum serializers and
        // attribute builders are complete as created.
        foreach (var ser in list) {
          var jss = ser as JScriptSerializer;
          if (jss != null) jss.AnalyseOnce();
        }
        
        return list;
      }
    }

    /// <summary>
    /// A plain lookup that never scans an assembly; it returns null for a type not registered yet.
    /// </summary>
    public static IJScriptSerializer TryFromType(Type type) {
      lock (serializers) {
        IJScriptSerializer ser;
        if (serializers.TryGetValue(type, out ser))
          return ser;
        return null;
      }
    }

    public Type SerializedType { get { return serializedType; } }

    private readonly Type serializedType;
    private readonly JScriptSerializableAttribute serializableAttribute;
    /// <summary>
    /// These are the elements the server writes, in order. The generated client `Load` reads them
    /// in the same order, and `CreateScripts` builds accessors from them.
    /// </summary>
    private readonly Queue<IJScriptSerializer> serializeElements = new Queue<IJScriptSerializer>();
    /// <summary>
    /// These are the elements the server reads from the client table, in order. The generated
    /// client `Serialize` writes them in the same order.
    /// </summary>
    private readonly Queue<IJScriptSerializer> deserializeElements = new Queue<IJScriptSerializer>();
    /// <summary>
    /// Event serializers of this type, after those copied from the nearest serializable base. Each
    /// new event takes the current count as its index.
    /// </summary>
    internal readonly List<EventSerializer> events = new List<EventSerializer>();
    /// <summary>
    /// The parameterless constructor, looked up on first deserialization and then reused.
    /// </summary>
    private ConstructorInfo constructorInfo;

    /// <summary>
    /// Only `FromAssembly` creates instances, and analysis happens later through `AnalyseOnce`.
    /// </summary>
    private JScriptSerializer(Type type, JScriptSerializableAttribute serializableAttribute) {
      if (type == null) throw new ArgumentNullException("type");
      if (serializableAttribute == null) throw new ArgumentNullException("serializableAttribute");
      this.serializedType = type;
      this.serializableAttribute = serializableAttribute;
    }

    public class Parameters {
      /// <summary>
      /// A single shared instance used by `SerializeToScript(object)`. Setting its properties
      /// changes the behaviour of every later default call.
      /// </summary>
      public static readonly Parameters Default = new Parameters();
      /// <summary>
      /// Passed to the writer, which exposes it as `WillDeserialize`; it starts as true.
      /// </summary>
      private bool willDeserialize = true;
      /// <summary>
      /// Passed to the writer as `Control`, which `PropertyServerValueSerializer` hands to
      /// `GetClientValue` methods.
      /// </summary>
      private Control control;

      public bool WillDeserialize { get { return willDeserialize; } set { willDeserialize = value; } }
      public Control Control { get { return control; } set { control = value; } }
    }

    /// <summary>
    /// With only a getter, the element can only be written to the client.
    /// </summary>
    public void Add<TInst, TValue>(string name, JScriptSerializableAttribute attr, GetValueSerializerHandler<TInst, TValue> getHandler) {
      Add(name, attr, getHandler, null);
    }

    /// <summary>
    /// With only a setter, the element can only be read back from the client.
    /// </summary>
    public void Add<TInst, TValue>(string name, JScriptSerializableAttribute attribute, SetValueSerializerHandler<TInst, TValue> setHandler) {
      Add(name, attribute, null, setHandler);
    }

    /// <summary>
    /// Appends a delegate-based element after whatever is already queued, so its table position
    /// depends on when it is called.
    /// </summary>
    public void Add<TInst, TValue>(string name, JScriptSerializableAttribute attribute,
      GetValueSerializerHandler<TInst, TValue> getHandler, SetValueSerializerHandler<TInst, TValue> setHandler
    ) {
      // The name must be non-empty because `AccessorSerializer` lowercases its first character to
      // form the client field name.
      if (string.IsNullOrEmpty(name)) throw new ArgumentUnexpectedValueException("name");
      var ser = attribute as IJScriptSerializer;
      // An attribute that implements `IJScriptSerializer` overrides the registry lookup for
      // `TValue`.
      if (ser == null) ser = FromType(typeof(TValue));
      // The reference wrapper sits inside the delegate accessor, so back-referencing applies to
      // the member's value rather than to the owner.
      if (attribute.Reference) ser = new ReferenceSerializer(ser);
      ser = new DelegateSerializer<TInst, TValue>(ser, name, getHandler, setHandler);
      // An element is queued only for a direction whose handler exists, so `DelegateSerializer`
      // never calls a null handler.
      if (getHandler != null && attribute.IsSerializable) serializeElements.Enqueue(ser);
      if (setHandler != null && attribute.IsDeserializable) deserializeElements.Enqueue(ser);
    }

    /// <summary>
    /// Writes each object instance once and points later occurrences back to it. Server to client,
    /// -1 means null, 0 is followed by the object, and n&gt;0 refers to table slot n-1. Client to
    /// server, an empty token means a new object, "-" means null, and a number indexes the reader's
    /// object list.
    /// </summary>
    internal class ReferenceSerializer : IJScriptSerializer {
      private readonly IJScriptSerializer objectSerializer;
      public ReferenceSerializer(IJScriptSerializer objectSerializer) {
        this.objectSerializer = objectSerializer;
      }

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (writer == null) throw new ArgumentNullException("writer");
        if (value == null) {
          writer.Write("-1");
          return;
        }
        // On the first sighting, `MapObject` records the number of values written so far, which is
        // the slot about to receive the "0" marker, and returns -1.
        var index = writer.MapObject(value);
        if (index >= 0) {
          // Adding 1 keeps 0 free for the marker. For example, if 5 values were written before an
          // object, it maps to 5 and its marker lands in slot 5; a later reference writes "6", and
          // the client reads `t[5]`.
          writer.Write((index + 1).ToString(CultureInfo.InvariantCulture));
          return;
        }
        writer.Write("0");
        objectSerializer.SerializeToScript(writer, value);
      }

      public string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        script.AppendLine("var n=t[idx[0]++];");
        script.AppendLine("var obj;");
        script.AppendLine("if(n<0)obj=null;");
        script.AppendLine("else if(n==0) {");
        string expr = objectSerializer.CreateDeserializeScript(script);
        script.Append("obj=");
        script.Append(expr);
        script.AppendLine(";");
        script.AppendLine("}");
        // `t[n-1]` is the marker slot. The nested `Load` replaced that slot with the object
        // through `t[idx[0]-1]=this`, so the back-reference yields the object itself.
        script.AppendLine("else obj=t[n-1];");
        return "obj";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        var str = reader.Read();
		// A new object is added in reading order, so its position in the reader list matches the
		// position the client's `map` gave it.
		if (String.IsNullOrEmpty(str)) {
          var obj = objectSerializer.DeserializeFromTable(reader);
          reader.AddObject(obj);
          return obj;
        }
        if (str == "-") return null;
        return reader.GetObject(int.Parse(str, CultureInfo.InvariantCulture));
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        if (script == null) throw new ArgumentNullException("script");
        script.Append("var obj=");
        script.Append(expr);
        script.AppendLine(";");
        // `FindArr` yields a position or an empty string. On a hit the client writes the index
        // with a backtick. On a miss it writes an empty token followed by the object and pushes
        // the object onto `map`, matching the server's `AddObject` order.
        script.AppendLine("var iobj=go.FindArr(map,obj);");
        script.AppendLine("if(iobj!==\"\") iobj+=\"`\";");
        script.AppendLine("else {");
          string exprObj = objectSerializer.CreateSerializeScript(script, "obj");
          script.Append("iobj=\"`\"+");
          script.Append(exprObj);
          script.AppendLine(";");
          script.AppendLine("map.push(obj);");
        script.AppendLine("}");
        return "iobj";
      }
    }

    /// <summary>
    /// Base for scalars written as raw text. The client reads the value as one table item and
    /// writes it back followed by a backtick terminator.
    /// </summary>
    private abstract class SimpleSerializer : IJScriptSerializer {
      public sealed class Int32 : SimpleSerializer {
        public override object DeserializeFromTable(IJScriptSerializerReader reader) {
          if (reader == null) throw new ArgumentNullException("reader");
          return int.Parse(reader.Read(), CultureInfo.InvariantCulture);
        }
      }
      public sealed class Decimal : SimpleSerializer {
        public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
          if (value == null) throw new ArgumentNullException("value");
          if (writer == null) throw new ArgumentNullException("writer");
          // The format keeps at most five decimals, rounds, and drops trailing zeros: 12.500m
          // becomes "12.5" and 1.234567m becomes "1.23457".
          writer.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.#####}", value));
        }

        public override object DeserializeFromTable(IJScriptSerializerReader reader) {
          if (reader == null) throw new ArgumentNullException("reader");
          return decimal.Parse(reader.Read(), NumberStyles.Number, CultureInfo.InvariantCulture);
        }
      }

      #region IJScriptSerializer Members

      public abstract object DeserializeFromTable(IJScriptSerializerReader reader);

      public virtual void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        writer.Write(value.ToString());
      }

      public string CreateDeserializeScript(StringBuilder script) {
        // `idx` is a one-element array, so `idx[0]++` advances the cursor shared by every nested
        // `Load` call.
        return "t[idx[0]++]";
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+"+\"`\"";
      }

      #endregion
    }
    /// <summary>
    /// A null string is written as "0", and any other string goes through `QuoteString`. When
    /// reading, the sentinel token yields null and all other tokens are unescaped.
    /// </summary>
    private class StringSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (writer == null) throw new ArgumentNullException("writer");
        if (value == null) {
          writer.Write("0");
          return;
        }
        writer.Write(JScriptTools.QuoteString((string)value));
      }
      
      public string CreateDeserializeScript(StringBuilder script) {
        return "go.DeserStr(t,idx[0]++)";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        string res = reader.Read();
        // This sentinel token is the only way a null string comes back from the client.
        if (res == "!(NU#LL$%") return null;
        // "~0" is replaced last so that an escaped tilde followed by a digit is not read as
        // another escape: "~01" decodes to "~1", not to a backtick.
        return res.
          Replace("~2", "<").
          Replace("~1", "`").
          Replace("~0", "~");
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return "go.SerializeStr("+expr+")";
      }

      #endregion
    }
    /// <summary>
    /// The layout is a count followed by each string. A null array is written as an empty slot; in
    /// the array literal that is an elision, which JavaScript reads as undefined and the `typeof`
    /// check turns into null.
    /// </summary>
    private class StringTableSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (writer == null) throw new ArgumentNullException("writer");
        string[] items = (string[])value;
        if (items == null)
          writer.Write("");
        else {
          writer.Write(items.Length.ToString(CultureInfo.InvariantCulture));
          foreach (string item in items)
            if (item == null)
              writer.Write("0");
            else
              writer.Write(JScriptTools.QuoteString(item));
        }
      }

      public string CreateDeserializeScript(StringBuilder script) {
        script.AppendLine("var len=t[idx[0]++];");
        script.AppendLine("var ts=null;");
        script.AppendLine("if(typeof(len)!=\"undefined\"){");
          script.AppendLine("ts=[];");
          // `--len>=0` runs exactly `len` times; a count of 0 yields an empty array.
          script.AppendLine("while(--len>=0)ts.push(go.DeserStr(t,idx[0]++));");
        script.AppendLine("}");
        return "ts";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        var resStr = reader.Read();
        // The client writes a lone backtick for a null array, which arrives as an empty token.
        if (string.IsNullOrEmpty(resStr))
          return null;
        int length = int.Parse(resStr, CultureInfo.InvariantCulture);
        // A negative count is rejected instead of being treated as an empty array.
        if (length < 0) throw new OverflowException();
        var res = new List<string>();
        for (int i = 0; i < length; i++) {
          resStr = reader.Read();
          if (resStr == "!(NU#LL$%")
            res.Add(null);
          else {
            res.Add(resStr.
              Replace("~2", "<").
              Replace("~1", "`").
              Replace("~0", "~"));
          }
        }
        return res.ToArray();
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        script.AppendLine("var tsres;");
        script.Append("var ts="); script.Append(expr);script.AppendLine(";");
        // Here `tsres` starts with the count and then appends each string serialized by
        // `go.SerializeStr`.
        script.AppendLine("if(ts==null)tsres=\"`\";");
        script.AppendLine("else{");
          script.AppendLine("tsres=ts.length+\"`\";");
          script.AppendLine("for(var i=0;i<ts.length;++i)tsres+=go.SerializeStr(ts[i]);");
        script.AppendLine("}");
        return "tsres";
      }

      #endregion
    }
    private class BooleanSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        // The client turns this value into a boolean with `!=0`.
        writer.Write((bool)value ? "1" : "0");
      }

      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]!=0";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        // Any non-empty token counts as true, because the client writes "T`" for true and a bare
        // "`" for false.
        return !string.IsNullOrEmpty(reader.Read());
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return "("+expr+")?\"T`\":\"`\"";
      }

      #endregion
    }
    private class DateTimeSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        DateTime time = (DateTime)value;
        // `MinValue` is written as 0; other values are written as the seconds since
        // `JScriptTools.DateZero`, which may be fractional.
        if (time == DateTime.MinValue) writer.Write("0");
        else {
          TimeSpan span = time - JScriptTools.DateZero;
          writer.Write(span.TotalSeconds.ToString(CultureInfo.InvariantCulture));
        }
      }

      public string CreateDeserializeScript(StringBuilder script) {
        // The client keeps milliseconds as a number, and the generated `get_` accessor wraps it in
        // `new Date`.
        return "1000*t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        double seconds = double.Parse(reader.Read(), CultureInfo.InvariantCulture);
        // A 0 maps back to `MinValue`, mirroring the write side.
        if (seconds == 0) return DateTime.MinValue;
        // Values above this bound return `MaxValue` instead of being added to `DateZero`.
        if (seconds > 253402300800d)
          return DateTime.MaxValue;
        return JScriptTools.DateZero + TimeSpan.FromSeconds(seconds);
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        // The client sends seconds back, dividing its millisecond value by 1000.
        return "(("+expr+")/1000)+\"`\"";
      }

      #endregion
    }
    private class TimeSpanSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        TimeSpan ts = (TimeSpan)value;
        // Both directions use milliseconds: 1.5 seconds is written as "1500" and parsed back with
        // `FromMilliseconds`.
        writer.Write(ts.TotalMilliseconds.ToString(CultureInfo.InvariantCulture));
      }
      
      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        double milliseconds = double.Parse(reader.Read(), CultureInfo.InvariantCulture);
        return TimeSpan.FromMilliseconds(milliseconds);
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return "("+expr+")+\"`\"";
      }

      #endregion
    }
    /// <summary>
    /// Writes and reads an enum as its int value. As a builder it also emits a client object
    /// mapping member names to values, so an enum E with A=0 and B=2 yields `var E={A:0,B:2};`.
    /// </summary>
    private class EnumSerializer : IJScriptSerializerBuilder {
      private readonly Type enumType;

      public EnumSerializer(Type enumType) {
        this.enumType = enumType;
      }

      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        writer.Write(((int)value).ToString(CultureInfo.InvariantCulture));
      }

      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        // `Enum.ToObject` accepts numbers that match no named member, so any int from the client
        // is taken as given.
        return Enum.ToObject(enumType, int.Parse(reader.Read(), CultureInfo.InvariantCulture));
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+"+\"`\"";
      }

      #endregion

      #region IJScriptSerializerBuilder Members

      public void CreateScripts(StringBuilder script) {
        script.Append("var ");
        script.Append(enumType.Name);
        script.Append("={");
        bool first = true;
        foreach (string name in Enum.GetNames(enumType)) {
          if (first) first = false;
          else script.Append(',');
          script.Append(name);
          script.Append(':');
          script.Append((int)Enum.Parse(enumType, name));
        }
        script.AppendLine("};");
      }

      #endregion
    }
    /// <summary>
    /// Colors travel as quoted HTML strings from `ColorTranslator.ToHtml`, such as "#FF0000" for an
    /// unnamed red, and are read back with `FromHtml`.
    /// </summary>
    private class ColorSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        writer.Write('"' + ColorTranslator.ToHtml((Color)value) + '"');
      }

      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        return ColorTranslator.FromHtml(reader.Read());
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+"+\"`\"";
      }

      #endregion
    }
    private class UnitSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        // For example, a pixel unit of 10 travels as "10px" and is parsed back with the invariant
        // culture.
        writer.Write('"' + ((Unit)value).ToString() + '"');
      }

      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        return Unit.Parse(reader.Read(), CultureInfo.InvariantCulture);
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+"+\"`\"";
      }

      #endregion
    }
    /// <summary>
    /// This serializer works in one direction only: the server writes a CSS style string. Reading
    /// back or generating the client write script throws `NotSupportedException`, so a `FontInfo`
    /// member can only be serialized.
    /// </summary>
    private class FontInfoSerializer : IJScriptSerializer {
      /// <summary>
      /// Each part is emitted only when set. For example, family "Arial" in bold yields
      /// "FONT-FAMILY:Arial; FONT-WEIGHT: bold;".
      /// </summary>
      public static string FontInfoToStyle(FontInfo fi) {
        if (fi == null) throw new ArgumentNullException("fi");
        var sb = new StringBuilder();
        var names = string.Join(",", fi.Names);
        if (!string.IsNullOrEmpty(names))
          sb.Append("FONT-FAMILY:").Append(names).Append(';');
        if (fi.Size != FontUnit.Empty)
          sb.Append(" FONT-SIZE: ").Append(fi.Size).Append(';');
        if (fi.Italic) sb.Append(" FONT-STYLE: italic;");
        if (fi.Bold) sb.Append(" FONT-WEIGHT: bold;");
        if (fi.Overline || fi.Strikeout || fi.Underline) {
          sb.Append(" TEXT-DECORATION:");
          if (fi.Overline) sb.Append(" overline");
          if (fi.Strikeout) sb.Append(" line-through");
          if (fi.Underline) sb.Append(" underline");
        }
        return sb.ToString();
      }

      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        writer.Write('"' + FontInfoToStyle((FontInfo)value) + '"');
      }

      public string CreateDeserializeScript(StringBuilder script) {
        return "t[idx[0]++]";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        throw new NotSupportedException();
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        throw new NotSupportedException();
      }

      #endregion
    }
    /// <summary>
    /// Handles values stored in `object` members, which may be int, decimal, bool or string. Null
    /// becomes an empty slot, and any other type throws.
    /// </summary>
    private class ObjectSerializer : IJScriptSerializer {
      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (writer == null) throw new ArgumentNullException("writer");
        if (value == null) {
          writer.Write("");
          return;
        }
        if (value is int) {
          writer.Write(((int)value).ToString(CultureInfo.InvariantCulture));
          return;
        }
        if (value is decimal) {
          writer.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.#####}", value));
          return;
        }
        if (value is bool) {
          // Written as JavaScript literals, so the client receives real booleans.
          if ((bool)value) writer.Write("true"); else writer.Write("false");
          return;
        }
        
        var str = value as string;
        if (str == null)
          throw new InvalidOperationException(Resources.ExNonSupportedObjectType);

        writer.Write(JScriptTools.QuoteString(str));
      }

      public string CreateDeserializeScript(StringBuilder script) {
        // An empty slot reads as undefined in the array literal and is turned into null here.
        script.AppendLine("var _var=t[idx[0]++];");
        script.AppendLine("if(typeof(_var)==\"undefined\") _var=null;");
        return "_var";
      }

      /// <summary>
      /// Checks run in order: an empty token means null, a "!" prefix marks an escaped string, then
      /// the boolean words, then numbers. For example, "3.5" becomes decimal 3.5m and "7" becomes
      /// int 7.
      /// </summary>
      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        var r = reader.Read();
        if (string.IsNullOrEmpty(r))
          return null;
        if (r.StartsWith("!", StringComparison.Ordinal))
          return r.Substring(1).
              Replace("~2", "<").
              Replace("~1", "`").
              Replace("~0", "~");
        if (r == "true") return true;
        if (r == "false") return false;
        if (r.IndexOf('.') >= 0)
          return decimal.Parse(r, NumberStyles.Number, CultureInfo.InvariantCulture);
        return int.Parse(r, CultureInfo.InvariantCulture);
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return "go.SerializeObj("+expr+")";
      }

      #endregion
    }


    /// <summary>
    /// Serializes list items of several declared types. Each item type gets an index from its
    /// position in the attribute array. The server writes that index and then the item; the client
    /// switches on it.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    private class SwitchTypeSerializer : IJScriptSerializer {
      private struct Ser {
        public readonly IJScriptSerializer Serializer;
        public readonly int Index;
        public Ser(Type itemType, int index) {
          Serializer = FromType(itemType);
          Index = index;
        }
      }
      private readonly bool referenced;
      /// <summary>
      /// The dictionary is keyed by the simple type name, so two item types sharing a name make
      /// `Add` throw while the serializer is built.
      /// </summary>
      private readonly Dictionary<string, Ser> sers = new Dictionary<string, Ser>();
      public SwitchTypeSerializer(Attribute[] arrayItems, bool referenced) {
        this.referenced = referenced;
        foreach (JScriptTypeItemAttribute arrayAttr in arrayItems) {
          var itemType = arrayAttr.ItemType;
          sers.Add(itemType.Name, new Ser(itemType, sers.Count));
        }
      }

      #region IJScriptSerializer Members

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (referenced) {
          int index = writer.MapObject(value);
          if (index >= 0) {
            // Back-references are negative so that 0 and positive numbers stay type indices: a
            // mapped slot 3 is written as "-4", and the client reads `t[3]`.
            writer.Write((-index - 1).ToString(CultureInfo.InvariantCulture));
            return;
          }
        }
        // The item's run-time simple name must be one of the declared item types, or the lookup
        // throws `KeyNotFoundException`.
        var ser = sers[value.GetType().Name];
        writer.Write(ser.Index.ToString(CultureInfo.InvariantCulture));
        ser.Serializer.SerializeToScript(writer, value);
      }

      public string CreateDeserializeScript(StringBuilder script) {
        script.AppendLine("var obj;");
        script.AppendLine("var n=t[idx[0]++];");
        if (referenced) {
          script.AppendLine("if(n<0) obj=t[-n-1];");
          script.AppendLine("else {");
            // `last` is the slot that held the type index; `t[last]=obj` below replaces it so
            // later negative references find the object.
            script.AppendLine("var last=idx[0]-1;");
        }
        script.AppendLine("switch(n) {");
        foreach (var ser in sers.Values) {
          script.Append("case "); script.Append(ser.Index); script.AppendLine(": {");
          string expr = ser.Serializer.CreateDeserializeScript(script);
          script.Append("obj="); script.Append(expr); script.AppendLine(";");
          script.AppendLine("break; }");
        }
        script.AppendLine("}");
        if (referenced) {
            script.AppendLine("t[last]=obj;");
          script.AppendLine("}");
        }
        return "obj";
      }

      /// <summary>
      /// When referenced, the first token is empty for a new object, "-" for null, or an index into
      /// the reader's object list.
      /// </summary>
      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (referenced) {
          var resStr = reader.Read();
          if (!string.IsNullOrEmpty(resStr)) {
            if (resStr == "-") return null;
            return reader.GetObject(int.Parse(resStr, CultureInfo.InvariantCulture));
          }
        }

        // The client sends the type name rather than the index, so the lookup is by name here.
        var name = reader.Read();
        var obj = sers[name].Serializer.DeserializeFromTable(reader);
        // A new object of a referenced list is kept, so later references to it find it.
        if (referenced) reader.AddObject(obj);
        return obj;
      }

      /// <summary>
      /// When referenced, a hit yields the index, a backtick and an empty `o`. A miss yields an
      /// empty index, then the type name, then the data, and pushes the object onto `map`.
      /// </summary>
      public string CreateSerializeScript(StringBuilder script, string expr) {
        if (script == null) throw new ArgumentNullException("script");
        script.Append("var o=");
        script.Append(expr);
        script.AppendLine(";");
        string prefix = "o";
        if (referenced) {
          prefix = "i+\"`\"+o";
          script.AppendLine("var i=go.FindArr(map,o);");
          script.AppendLine("if(i!=\"\") o=\"\";");
          script.AppendLine("else {");
            script.AppendLine("map.push(o);");
        }
        script.AppendLine("o=o.GetType().TypeName+\"`\"+o.Serialize(map);");
        if (referenced) script.AppendLine("}");
        return prefix;
      }

      #endregion
    }
    private class EnumerableSerializer : IJScriptSerializer {
      private readonly IJScriptSerializer itemSerializer;
      public EnumerableSerializer(IJScriptSerializer itemSerializer) {
        this.itemSerializer = itemSerializer;
      }

      #region IJScriptSerializer Members

      /// <summary>
      /// The count is unknown until the items have been enumerated, so a slot is reserved first and
      /// filled in afterwards.
      /// </summary>
      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        int len = 0;
        // Count element in array
        int lengthPos = writer.Write("");
        foreach (object o in (IEnumerable)value) {
          len++;
          itemSerializer.SerializeToScript(writer, o);
        }
        // insert length element before all array elements
        writer.Insert(lengthPos, len.ToString(CultureInfo.InvariantCulture));
      }

      public string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        script.AppendLine("var arr=[];");
        script.AppendLine("for(var length=t[idx[0]++]; --length>=0;) {");
        string expr = itemSerializer.CreateDeserializeScript(script);
        script.Append("arr.push("); script.Append(expr); script.AppendLine(");");
        script.AppendLine("}");
        return "arr";
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        // The target list comes from `reader.CurrentValue`, which `PropertyInnerSerializer` sets
        // to the property's existing list. The list is cleared and refilled rather than replaced.
        var list = (IList)reader.CurrentValue;
        list.Clear();
        var lenStr = reader.Read();
        // The client writes a lone backtick for a null or empty array, which leaves the cleared
        // list empty.
        if (!string.IsNullOrEmpty(lenStr)) {
          int length = int.Parse(lenStr, CultureInfo.InvariantCulture);
          while (--length >= 0) list.Add(itemSerializer.DeserializeFromTable(reader));
        }
        return list;
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        if (script == null) throw new ArgumentNullException("script");
        script.AppendLine("var s=\"`\";");
        script.Append("var arr="); script.Append(expr); script.AppendLine(";");
        script.AppendLine("if(arr!=null && arr.length>0) {");
          script.AppendLine("s=arr.length+\"`\";");
          script.AppendLine("for(var idx=0; idx<arr.length; ++idx) {");
            string exprItem = itemSerializer.CreateSerializeScript(script, "arr[idx]");
            script.Append("s+="); script.Append(exprItem); script.AppendLine(";");
          script.AppendLine("}");
        script.AppendLine("}");
        return "s";
      }

      #endregion
    }

    /// <summary>
    /// Emits the client class code named after the type's simple name. `Load` reads
    /// `serializeElements`, `Serialize` writes `deserializeElements`, and get/set accessors are
    /// added for properties with an `Emit` value.
    /// </summary>
    public void CreateScripts(StringBuilder script) {
      script.Append(serializedType.Name);
      script.AppendLine(".prototype.Load = function(t,idx) {");
      // `idx` is an array so that nested `Load` calls share and advance one cursor.
      script.AppendLine("if(!idx)idx=[0];");
      // This replaces the slot just before this object's values, the reference marker or type
      // index, with the object itself so back-references resolve to it.
      script.AppendLine("t[idx[0]-1]=this;");
      foreach (var ser in serializeElements)
        ser.CreateDeserializeScript(script);
      script.AppendLine("return this;");
      script.AppendLine("}");
      script.AppendLine();
      script.Append(serializedType.Name);
      script.AppendLine(".prototype.Serialize = function(map) {");
      script.AppendLine("if(!map) map=[];");
      bool isFirst = true;
      foreach (var ser in deserializeElements) {
        // `CreateSerializeScript` may append helper statements such as `var` declarations, so it
        // must run before "var r=" is written.
        string expr = ser.CreateSerializeScript(script, "this");
        if (isFirst) {
          isFirst = false;
          script.Append("var r=");
        } else {
          script.Append("r+=");
          expr = '('+expr+')';
        }
        script.Append(expr);
        script.AppendLine(";");
      }
      // A type with no readable elements serializes to an empty string.
      if (isFirst) // Nothing to serialize
        script.AppendLine("return \"\";");
      else
        script.AppendLine("return r;");
      script.AppendLine("}");

      // Only property elements with an `Emit` value get accessors, and only those the server
      // writes, since `Load` fills the backing field.
      foreach (var ser in serializeElements) {
        var aser = ser as PropertySerializer;
        if (aser != null && aser.emit != null) {
          bool isDate = aser.info.PropertyType == typeof(DateTime);
          script.Append(serializedType.Name);
          script.Append(".prototype.get_"); script.Append(aser.info.Name); script.AppendLine(" = function() {");
          script.Append("return "); if (isDate) script.Append("new Date(");
            // The backing field is the camel-cased name that `Load` assigned, for example
            // `this.backColor` for `BackColor`.
            script.Append("this."); script.Append(aser.name);
            if (isDate) script.Append(")");
          script.AppendLine(";");
          script.AppendLine("}");
          if (aser.emit != EmitGet) {
            script.Append(serializedType.Name);
            script.Append(".prototype.set_"); script.Append(aser.info.Name); script.AppendLine(" = function(value) {");
            // The setter accepts either a `Date` or a millisecond number and stores the number, as
            // `Load` does.
            if (isDate)
              script.AppendLine("if (typeof(value)!=\"number\") value = value.getTime();");
            
            // An unchanged value returns early, so the extra `Emit` statement runs only on a real
            // change.
            script.Append("if(this."); script.Append(aser.name); script.AppendLine("==value)return;");
            script.Append("this."); script.Append(aser.name); script.AppendLine("=value;");
            if (aser.emit != EmitSetGet)
              script.AppendLine(aser.emit);
            script.AppendLine("}");
          }
        }
      }
      script.AppendLine();
    }

    /// <summary>
    /// `CurrentValue` points at the object being written while its elements run and is restored in
    /// `finally`, so nested objects hand the writer back its owner even on failure.
    /// </summary>
    void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer, object value) {
      object parent = writer.CurrentValue;
      try {
        writer.CurrentValue = value;
        foreach (var ser in serializeElements)
          ser.SerializeToScript(writer, value);
      } finally {
        writer.CurrentValue = parent;
      }
    }

    string IJScriptSerializer.CreateDeserializeScript(StringBuilder script) {
      // On the client, a nested object is created with its constructor and filled from the shared
      // table and cursor.
      return "new "+serializedType.Name + "().Load(t,idx)";
    }

    object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader) {
      // Only a public parameterless constructor is found; the lookup happens once and the result
      // is cached.
      if (constructorInfo == null) {
        constructorInfo = serializedType.GetConstructor(Type.EmptyTypes);
        if (constructorInfo == null)
          throw new InvalidOperationException(string.Format(
            CultureInfo.CurrentCulture,
            Resources.ExNonParameterConstructorSuspected, serializedType));
      }
      object value = constructorInfo.Invoke(null);
      deserializeObject(value, reader);
      return value;
    }

    /// <summary>
    /// Element serializers assign onto `reader.CurrentValue`, so it is set to the target for the
    /// duration and restored afterwards.
    /// </summary>
    private void deserializeObject(object value, IJScriptSerializerReader reader) {
      object parent = reader.CurrentValue;
      try {
        reader.CurrentValue = value;
        foreach (var ser in deserializeElements)
          ser.DeserializeFromTable(reader);
      } finally {
        reader.CurrentValue = parent;
      }
    }

    string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr) {
      return expr+".Serialize(map)";
    }

    /// <summary>
    /// Fills an existing object from a table starting at index 0 and returns how many items were
    /// consumed.
    /// </summary>
    public int DeserializeFromTable(object value, string[] table) {
      var reader = new MyReader(table);
      deserializeObject(value, reader);
      return reader.Index;
    }

    public string SerializeToScript(object value) {
      return SerializeToScript(value, Parameters.Default);
    }
    /// <summary>
    /// Returns text of the form `Load([v1,v2,...]);`, with each written value in the order of
    /// `serializeElements`.
    /// </summary>
    public string SerializeToScript(object value, Parameters parameters) {
      if (parameters == null) throw new ArgumentNullException("parameters");
      var writer = new MyWriter(parameters.WillDeserialize, parameters.Control);
      ((IJScriptSerializer)this).SerializeToScript(writer, value);
      return "Load(["+writer+"]);";
    }

    #region MyWriter

    /// <summary>
    /// Collects values as a comma-separated list. `number` counts the values written, and `map`
    /// remembers each object's count at its first sighting.
    /// </summary>
    private sealed class MyWriter : IJScriptSerializerWriter {
      private readonly StringBuilder sb = new StringBuilder();
      private readonly Dictionary<object, int> map = new Dictionary<object, int>();
      private readonly bool willDeserialize;
      private readonly Control control;
      private int number = 0;
      private object currentValue;
      
      public MyWriter(bool willDeserialize, Control control) {
        this.willDeserialize = willDeserialize;
        this.control = control;
      }

      /// <summary>
      /// The returned offset points just after the separating comma, which is where `Insert` puts a
      /// value that is filled in later.
      /// </summary>
      public int Write(string value) {
        int pos;
        if (number++ > 0) sb.Append(',');
        pos = sb.Length;
        sb.Append(value);
        return pos;
      }
      
      public void Insert(int index, string value) {
        sb.Insert(index, value);
      }

      public int MapObject(object value) {
        int res;
        // The dictionary uses each object's own `Equals` and `GetHashCode`, so objects that
        // compare equal share one entry.
        if (map.TryGetValue(value, out res)) return res;
        map[value] = number;
        return -1;
      }

      public override string ToString() {
        return sb.ToString();
      }

      #region IJScriptSerializerWriter Members

      public object CurrentValue {
        get { return currentValue; }
        set { currentValue = value; }
      }

      public Control Control { get { return control; } }

      #endregion

      public bool WillDeserialize { get { return willDeserialize; } }
    }

    #endregion
    #region MyReader

    /// <summary>
    /// `Index` is the read cursor into the table. `list` holds new objects in the order `AddObject`
    /// received them, which is the order the client's `map` used.
    /// </summary>
    private sealed class MyReader : IJScriptSerializerReader {
      private object currentValue;
      private string[] t;
      public int Index;
      private readonly List<object> list = new List<object>();
      public MyReader(string[] t) {
        this.t = t;
      }

      #region IJScriptSerializerReader Members

      public string Read() {
        // Reading past the end of the table throws `IndexOutOfRangeException`.
        return t[Index++];
      }

      public void AddObject(object value) {
        list.Add(value);
      }

      public object GetObject(int index) {
        return list[index];
      }

      public object CurrentValue {
        get { return currentValue; }
        set { currentValue = value; }
      }

      #endregion
    }

    #endregion

    /// <summary>
    /// Binds an inner serializer to one member. The client field name is the member name with its
    /// first letter lowercased, so "BackColor" becomes "backColor".
    /// </summary>
    private abstract class AccessorSerializer : IJScriptSerializer {
      protected readonly IJScriptSerializer serializer;
      internal readonly string name;

      public AccessorSerializer(IJScriptSerializer serializer, string name) {
        this.serializer = serializer;
        this.name = char.ToLowerInvariant(name[0]) + name.Substring(1);
      }

      #region IJScriptSerializer Members

      public abstract void SerializeToScript(IJScriptSerializerWriter writer, object value);
      public abstract object DeserializeFromTable(IJScriptSerializerReader reader);

      /// <summary>
      /// The assignment is emitted as a statement, so there is no expression to return.
      /// </summary>
      public virtual string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        string expr = serializer.CreateDeserializeScript(script);
        script.Append("this."); script.Append(name); script.Append('=');
        script.Append(expr); script.AppendLine(";");
        return null; // вместо выражения - null
      }

      public virtual string CreateSerializeScript(StringBuilder script, string expr) {
        // For example, with `this` as the owner expression the inner serializer writes
        // `this.backColor`.
        return serializer.CreateSerializeScript(script, expr+'.'+name);
      }

      #endregion
    }

    private class FieldSerializer : AccessorSerializer {
      private readonly FieldInfo info;

      public FieldSerializer(IJScriptSerializer serializer, FieldInfo info) : base(serializer, info.Name) {
        this.info = info;
      }

      #region IJScriptSerializer Members

      public override object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        object value = serializer.DeserializeFromTable(reader);
        // The value is assigned to the object that `deserializeObject` placed in `CurrentValue`.
        info.SetValue(reader.CurrentValue, value);
        return value;
      }

      public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        serializer.SerializeToScript(writer, info.GetValue(value));
      }

      #endregion
    }
    /// <summary>
    /// Reads and writes a property through reflection. It also carries the `Emit` setting that
    /// `CreateScripts` uses to build client accessors.
    /// </summary>
    private class PropertySerializer : AccessorSerializer {
      internal readonly PropertyInfo info;
      internal readonly string emit;
      public PropertySerializer(IJScriptSerializer serializer, PropertyInfo info, string emit) : base(serializer, info.Name) {
        this.info = info;
        this.emit = emit;
      }

      #region AccessorSerializer Members

      public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        serializer.SerializeToScript(writer, info.GetValue(value, null));
      }

      public override object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        try {
          var value = serializer.DeserializeFromTable(reader);
          // because need resulting value
          if (value != Missing.Value)
            info.SetValue(reader.CurrentValue, value, null);
          return value;
        }
        catch (Exception exc) {
          // Wrapping the error names the failing property while keeping the original exception as
          // the inner one.
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
            Resources.ExDeserializingError, info, exc.Message), exc);
        }
      }

      #endregion
    }

    /// <summary>
    /// Instead of assigning the property, it deserializes into the object the property already
    /// holds. This is how lists are refilled by `EnumerableSerializer`.
    /// </summary>
    private class PropertyInnerSerializer : PropertySerializer {
      public PropertyInnerSerializer(IJScriptSerializer serializer, PropertyInfo info, string emit) : 
        base(serializer, info, emit) {
      }
      #region IJScriptSerializer Members

      public override object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        try {
          var parent = reader.CurrentValue;
          // `CurrentValue` is switched to the inner object so the inner serializer fills it, then
          // restored to the owner.
          var value = info.GetValue(parent, null); // get inner value
          reader.CurrentValue = value;
          serializer.DeserializeFromTable(reader);
          reader.CurrentValue = parent;
          return value;
        }
        catch (Exception exc) {
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
            Resources.ExDeserializingError, info, exc.Message), exc);
        }
      }
      
      #endregion
    }

    /// <summary>
    /// Sends the property value and then, when the `GetClientValue` method provides one, a second
    /// value shown on the client instead. A change on the client is told apart from that
    /// substituted value when the data is sent back.
    /// </summary>
    private class PropertyServerValueSerializer : PropertySerializer {
      private readonly MethodInfo serverValueInfo;

      public PropertyServerValueSerializer(IJScriptSerializer serializer,
       PropertyInfo info, string emit, MethodInfo serverValueInfo) : base(serializer, info, emit) {
        this.serverValueInfo = serverValueInfo;
      }

      /// <summary>
      /// The layout is the property value, then "1" and the substituted value, or an empty slot
      /// when the method returns `Missing.Value`.
      /// </summary>
      public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        serializer.SerializeToScript(writer, info.GetValue(value, null));
        // The method receives the writer's `Control`, which comes from `Parameters`.
        var serValue = serverValueInfo.Invoke(value, new object[] {writer.Control});
        if (serValue != Missing.Value) {
          writer.Write("1");
          serializer.SerializeToScript(writer, serValue);
        } else
          writer.Write("");
      }

      /// <summary>
      /// On the client the first value is kept in `&lt;name&gt;_serv`. A flag equal to 1 replaces
      /// it with the second value, and both the field and `&lt;name&gt;_prev` receive the displayed
      /// value.
      /// </summary>
      public override string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        string expr = serializer.CreateDeserializeScript(script);
        script.Append("var svobj="); script.Append(expr); script.AppendLine(";");
        script.Append("this."); script.Append(name); script.AppendLine("_serv=svobj;");
        // An empty slot reads as undefined, which is not equal to 1, so the second read is
        // skipped.
        script.AppendLine("if(t[idx[0]++]==1){");
        expr = serializer.CreateDeserializeScript(script);            
        script.Append("svobj="); script.Append(expr); script.AppendLine(";");
        script.AppendLine("}");
        script.Append("this."); script.Append(name); script.Append("=this."); script.Append(name);
        script.AppendLine("_prev=svobj;");
        return null; // вместо выражения - null
      }

      /// <summary>
      /// If the field still equals `_prev`, the user left it alone and the original `_serv` value
      /// is sent back; otherwise the edited value is sent.
      /// </summary>
      public override string CreateSerializeScript(StringBuilder script, string expr) {
        script.Append("var svobj="); script.Append(expr);script.AppendLine(";");
        return serializer.CreateSerializeScript(script,
          string.Format(CultureInfo.InvariantCulture, 
            "(svobj.{0}==svobj.{0}_prev?svobj.{0}_serv:svobj.{0})",
            name));
      }
    }

    /// <summary>
    /// Used when the declaring type defines `JScriptSerialize&lt;Name&gt;` or
    /// `JScriptDeserialize&lt;Name&gt;`. The string returned by the first is written raw, and the
    /// raw token read back is passed to the second on the current object.
    /// </summary>
    private class ByMethodsSerializer : IJScriptSerializer {
      private readonly string name;
      private readonly MethodInfo serialize;
      private readonly MethodInfo deserialize;
      public ByMethodsSerializer(string name, MethodInfo serialize, MethodInfo deserialize) {
        this.serialize = serialize;
        this.deserialize = deserialize;
        this.name = char.ToLowerInvariant(name[0]) + name.Substring(1);
      }

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        if (value == null) throw new ArgumentNullException("value");
        if (writer == null) throw new ArgumentNullException("writer");
        // A missing method of either kind makes only that direction throw `NotSupportedException`.
        if (serialize == null) throw new NotSupportedException();
        writer.Write((string)serialize.Invoke(value, null));
      }

      public string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        // The client keeps the raw table value in the camel-cased field and sends it back
        // unchanged with a backtick.
        script.Append("this."); script.Append(name); script.AppendLine("=t[idx[0]++];");
        return null;
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        if (reader == null) throw new ArgumentNullException("reader");
        if (deserialize == null) throw new NotSupportedException();
        return deserialize.Invoke(reader.CurrentValue, new[] { reader.Read() });
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+'.'+name+"+\"`\"";
      }
    }

    /// <summary>
    /// Places the nearest serializable base type's elements first in a derived type's queues,
    /// sharing the owner object and the table cursor.
    /// </summary>
    private class BaseTypeSerializer : IJScriptSerializer {
      private readonly IJScriptSerializer iserializer;
      private readonly JScriptSerializer serializer;
      public BaseTypeSerializer(IJScriptSerializer iserializer) {
        this.iserializer = iserializer;
        this.serializer = (JScriptSerializer)iserializer;
      }

      public void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        iserializer.SerializeToScript(writer, value);
      }

      public string CreateDeserializeScript(StringBuilder script) {
        if (script == null) throw new ArgumentNullException("script");
        // On the client the base part is loaded by a method named after the base type, called on
        // the same object.
        script.Append("this."+serializer.SerializedType.Name+"_Load(t,idx);");
        script.AppendLine();
        return null; // вместо выражения - null
      }

      public object DeserializeFromTable(IJScriptSerializerReader reader) {
        // The base elements are read into the derived object already held in `CurrentValue`, not
        // into a new instance.
        serializer.deserializeObject(reader.CurrentValue, reader);
        return reader.CurrentValue;
      }

      public string CreateSerializeScript(StringBuilder script, string expr) {
        return expr+'.'+serializer.SerializedType.Name+"_Serialize(map)";
      }
    }

    /// <summary>
    /// Gets or sets a member through caller-supplied delegates. The casts require the owner to be a
    /// `TInst` and the read value a `TValue`, except for `Missing.Value`, which skips the setter.
    /// </summary>
    private class DelegateSerializer<TInst, TValue> : AccessorSerializer {
      private readonly GetValueSerializerHandler<TInst, TValue> getHandler;
      private readonly SetValueSerializerHandler<TInst, TValue> setHandler;
      public DelegateSerializer(IJScriptSerializer serializer,
        string name, GetValueSerializerHandler<TInst, TValue> getHandler,
        SetValueSerializerHandler<TInst, TValue> setHandler) : base(serializer, name) {
        this.setHandler = setHandler;
        this.getHandler = getHandler;
      }

      public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
        serializer.SerializeToScript(writer ,getHandler((TInst)value));
      }

      public override object DeserializeFromTable(IJScriptSerializerReader reader) {
        var value = serializer.DeserializeFromTable(reader);
        if (value != Missing.Value) setHandler((TInst)reader.CurrentValue, (TValue)value);
        return value;
      }
    }

    /// <summary>
    /// Reflection does not guarantee member order, so fields and properties are sorted by ordinal
    /// name to give a fixed table layout.
    /// </summary>
    private static Comparison<FieldInfo> NameComparerFieldInfo = delegate(FieldInfo x, FieldInfo y) {
      return string.CompareOrdinal(x.Name, y.Name);
    };
    private static Comparison<PropertyInfo> NameComparerPropertyInfo = delegate(PropertyInfo x, PropertyInfo y) {
      return string.CompareOrdinal(x.Name, y.Name);
    };
    
    /// <summary>
    /// Set before analysis begins, so a re-entrant `AnalyseOnce` on the same type returns instead
    /// of queueing elements twice.
    /// </summary>
    private bool analysed;

    private void AnalyseOnce() {
      if (analysed) return;
      analysed = true;
      Analyse();
      // The attribute receives the analysed builder last, so any element it adds through `Add` is
      // queued after the reflected ones.
      serializableAttribute.Initialize(this);
    }

    private void Analyse() {
      // Only the nearest serializable base is queued, because its own analysis already includes
      // the bases above it.
      bool baseTypeProcessed = false;
      Assembly ass = serializedType.Assembly;
      for (Type baseType = serializedType.BaseType; baseType != null; baseType = baseType.BaseType) {
        if (JScriptSerializableAttribute.Exists(baseType, false)) {
          if (!baseTypeProcessed) {
            var ser = (JScriptSerializer)FromType(baseType);
            // A base of the same assembly may come later in the list; its events must be known
            // before they are copied.
            ser.AnalyseOnce();
            IJScriptSerializer baseSer = new BaseTypeSerializer(ser);
            serializeElements.Enqueue(baseSer);
            deserializeElements.Enqueue(baseSer);
            // The base's events come first, so this type's events are numbered after them.
            events.AddRange(ser.events);
            baseTypeProcessed = true;
          }
          // Clearing `ass` records that a serializable base lives in the same assembly.
          if (ass != null && baseType.Assembly == ass) ass = null;
        }
      }

      // Version info is queued, in both directions and ahead of fields, only for `GoControl` types
      // with no serializable base in their own assembly.
      if (ass != null && typeof(GoControl).IsAssignableFrom(serializedType)) {
        var verSer = new VersionInfoSerializer(ass);
        serializeElements.Enqueue(verSer);
        deserializeElements.Enqueue(verSer);
      }

      var fieldInfos = serializedType.GetFields(defaultFlags);
      Array.Sort(fieldInfos, NameComparerFieldInfo);
      // Fields are queued before properties, and a field type without a serializer makes
      // `FromType` throw.
      foreach (var fieldInfo in fieldInfos) {
        var attr = JScriptSerializableAttribute.Get(fieldInfo);
        if (attr != null) {
          var fis = new FieldSerializer(FromType(fieldInfo.FieldType), fieldInfo);
          if (attr.IsSerializable) serializeElements.Enqueue(fis);
          if (attr.IsDeserializable) deserializeElements.Enqueue(fis);
        }
      }

      var propInfos = serializedType.GetProperties(defaultFlags);
      Array.Sort(propInfos, NameComparerPropertyInfo);
      Queue<PropertyInfo> lowPriority = null;
      foreach (var propInfo in propInfos) {
        var attr = JScriptSerializableAttribute.Get(propInfo);
        if (attr != null) {
          // сначала обработаем все обычные, а потом low-priority
          // чтобы свойства типа Font разрешались перед такими, как					  
          // CaptionFont			 
          if (attr.LowPriority) {
            // Low-priority properties are collected in sorted order and analysed after all others.
            if (lowPriority == null) lowPriority = new Queue<PropertyInfo>();
            lowPriority.Enqueue(propInfo);
          } else analyseProperty(propInfo, attr);
        }
      }

      if (lowPriority != null) {
        foreach (var propInfo in lowPriority) {
          var attr = JScriptSerializableAttribute.Get(propInfo);
          analyseProperty(propInfo, attr);
        }
      }
    }

    /// <summary>
    /// Chooses and wraps the serializer for one property. Event-typed properties go to
    /// `analyseEvent`, and declaring-type methods named after the property take precedence over the
    /// attribute and the registry.
    /// </summary>
    private void analyseProperty(PropertyInfo pi, JScriptSerializableAttribute attr) {
      var typePI = pi.PropertyType;
      if (typeof(ClientEventInfo).IsAssignableFrom(typePI) || (typeof(MouseRegionInfo).IsAssignableFrom(typePI))) {
        analyseEvent(pi);
        return;
      }

      IJScriptSerializer ser = null;

      string suffix = pi.Name;
      // `GetMethod` by name sees public methods only, including inherited ones.
      MethodInfo getMethod = pi.DeclaringType.GetMethod("JScriptSerialize" + suffix);
      MethodInfo setMethod = pi.DeclaringType.GetMethod("JScriptDeserialize" + suffix);
      if (getMethod != null || setMethod != null) {
        // A `ByMethodsSerializer` is queued as is, not wrapped in a `PropertySerializer`, so no
        // client accessors are generated for it.
        ser = new ByMethodsSerializer(pi.Name, getMethod, setMethod);
      } else {
        ser = attr as IJScriptSerializer;
        if (ser == null) {
          bool isEnumerable = false;
          // Registered types are tried before the `IEnumerable` check, so types such as `string`
          // and `string[]` keep their built-in serializers.
          ser = TryFromType(typePI);
          if (ser == null) {
            isEnumerable = typeof(IEnumerable).IsAssignableFrom(typePI);
            if (isEnumerable) ser = GetEnumerableSerializer(pi, typePI, attr.Reference);
            else ser = FromType(typePI);
          }
          // For enumerables, references are applied to each item inside `GetEnumerableSerializer`,
          // not to the list itself.
          if (!isEnumerable && attr.Reference) ser = new ReferenceSerializer(ser);
        }
        if (attr.InnerValues)
          ser = new PropertyInnerSerializer(ser, pi, attr.Emit);
        else {
          // A `GetClientValue<Name>` method switches the property to the two-value layout of
          // `PropertyServerValueSerializer`.
          MethodInfo getServerValue = pi.DeclaringType.GetMethod("GetClientValue" + suffix);
          if (getServerValue != null)
            ser = new PropertyServerValueSerializer(ser, pi, attr.Emit, getServerValue);
          else
            ser = new PropertySerializer(ser, pi, attr.Emit);
        }
      }

      if (attr.IsSerializable) serializeElements.Enqueue(ser);
      if (attr.IsDeserializable) deserializeElements.Enqueue(ser);
    }

    private void analyseEvent(PropertyInfo pi) {
      EventSerializer eventSerializer;
      // `MouseRegionInfo` types are tested first. Then exact `ClientEventInfo` and exact
      // `EventInfo` are tested, and every other `ClientEventInfo`-derived type falls through to
      // `ServerArgs`.
      if (typeof(MouseRegionInfo).IsAssignableFrom(pi.PropertyType))
        eventSerializer = new EventSerializer.Style(events.Count, pi);
      else if (pi.PropertyType == typeof(ClientEventInfo))
        eventSerializer = new EventSerializer.Client(events.Count, pi);
      else if (pi.PropertyType == typeof(EventInfo))
        eventSerializer = new EventSerializer.Server(events.Count, pi);
      else
        eventSerializer = new EventSerializer.ServerArgs(events.Count, pi);
      events.Add(eventSerializer);
      // Events are only written to the client, except the one named "EventRefreshing", which is
      // also read back.
      serializeElements.Enqueue(eventSerializer);
      if (pi.Name == "EventRefreshing")
       deserializeElements.Enqueue(eventSerializer);
    }

    /// <summary>
    /// More than one item attribute selects `SwitchTypeSerializer`. Exactly one gives the item type
    /// directly. With none, the type of the int indexer `Item` is used, so a `List&lt;Foo&gt;`
    /// yields `Foo`.
    /// </summary>
    private static IJScriptSerializer GetEnumerableSerializer(MemberInfo member, Type type, bool referenced) {
      IJScriptSerializer ser;
      var arrayItems = Attribute.GetCustomAttributes(member, typeof(JScriptTypeItemAttribute));
      if (arrayItems.Length > 1)
        ser = new SwitchTypeSerializer(arrayItems, referenced);
      else {
        if (arrayItems.Length == 1)
          type = ((JScriptTypeItemAttribute)arrayItems[0]).ItemType;
        else
          type = type.GetProperty("Item", new[] { typeof(int) }).PropertyType;
        ser = FromType(type);
        // In this branch each item, not the list, is wrapped for back-references;
        // `SwitchTypeSerializer` handles references itself.
        if (referenced) 
          ser = new ReferenceSerializer(ser);
      }
      return new EnumerableSerializer(ser);
    }
  }
}
