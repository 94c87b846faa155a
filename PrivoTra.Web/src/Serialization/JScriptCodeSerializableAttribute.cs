/*
 * Marks a string property whose serializer writes it into client script as
 * "function(arguments){value}", or as the raw text when expression is set, and writes null as the
 * literal null. On the way back, the generated client script cuts the function source down to its
 * body and passes it to go.SerializeStr. DeserializeFromTable then undoes the tilde escapes on the
 * server.
 */
using System;
using System.Text;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// 文字列値を、<c>function(arguments){expression}</c>
	/// という形式の関数、または式そのものとして、クライアント用 JavaScript に出力します。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class JScriptCodeSerializableAttribute : JScriptSerializableAttribute,
		IJScriptSerializer
	{
		/// <summary>
		/// <see cref="JScriptCodeSerializableAttribute"/>
		/// クラスの新しいインスタンスを初期化します。
		/// </summary>
		public JScriptCodeSerializableAttribute() { }
		/// <summary>
		/// 指定したシリアライズオプションで
		/// <see cref="JScriptCodeSerializableAttribute"/> クラスのインスタンスを初期化します。
		/// </summary>
		public JScriptCodeSerializableAttribute(JScriptSerializeOptions options) : base(options) { }
		/// <summary>
		/// 指定したシリアライズオプションで
		/// <see cref="JScriptCodeSerializableAttribute"/> クラスのインスタンスを初期化します。
		/// </summary>
		public JScriptCodeSerializableAttribute(JScriptSerializeOptions options,
			bool expression) : this(options)
		{
			this.expression = expression;
		}

		private bool expression;
		/// <summary>
		/// Starts empty, so wrapping gives "function(){...}" and the cut offsets below start at 11
		/// and 12.
		/// </summary>
		private string arguments = "";
		/// <summary>
		/// 出力される関数の引数リストを取得または設定します。
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="value"/>が Null 参照(Visual Basic では <c>Nothing</c>)です。
		/// </exception>
		public string Arguments
		{
			get { return arguments; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				arguments = value;
			}
		}
		/// <summary>
		/// 値を関数で包まずに式としてそのまま出力するかどうかを取得します。
		/// </summary>
		public bool Expression { get { return expression; } }

		void IJScriptSerializer.SerializeToScript(IJScriptSerializerWriter writer, object value)
		{
			string s = (string)value;
			if (s == null)
			{
				writer.Write("null");
				return;
			}
			if (expression)
				writer.Write(s);
			else
				writer.Write("function(" + arguments + "){" + s + '}');
		}
		string IJScriptSerializer.CreateDeserializeScript(StringBuilder script)
		{
			// Reads the next table entry and advances the shared index.
			return "t[idx[0]++]";
		}
		object IJScriptSerializer.DeserializeFromTable(IJScriptSerializerReader reader)
		{
			string s = reader.Read();
			// An entry equal to this fixed marker string stands for null.
			if (s == "!(NU#LL$%")
				return null;
			// "~0" is replaced last so an escaped tilde followed by 1 survives: "~01" becomes
			// "~1", not a backtick.
			return s.Replace("~2", "<").Replace("~1", "`").Replace("~0", "~");
		}

		string IJScriptSerializer.CreateSerializeScript(StringBuilder script, string expr)
		{
			// 式本体を切り出す。
			script.Append("var codes=");
			script.Append(expr);
			script.AppendLine(";");
			// "function(" plus the arguments plus "){" is 11 + arguments.Length characters, and
			// the closing "}" adds one more; with arguments "e", "function(e){x}" gives substr(12,
			// 1) = "x", provided the function text has exactly that form.
			script.AppendLine("if(codes!=null) codes=codes.toString().substr(" + (11 + arguments.Length) + ",codes.length-" + (12 + arguments.Length) + ");");
			return "go.SerializeStr(codes)";
		}
	}
}
